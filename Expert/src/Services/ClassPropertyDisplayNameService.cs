/*
 * Builds and caches a flat list that pairs each property path of the concrete "Doc" model classes
 * with a readable display chain. Init scans the loaded assemblies whose full name starts with
 * "Expert" and keeps non-abstract classes that derive from BaseModel, do not derive from
 * BaseEntityParameterModel, and whose names start with "Doc". Each such class goes to
 * ProcessProperties, which walks its properties and follows SourceAttribute types recursively. Get
 * returns the cached list and builds it on first use.
 */
using ExpertModels;
using ExpertModels.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using Expert.Models;

namespace Expert.Services
{
  public static class ClassPropertyDisplayNameService
  {
    private static List<ClassPropertyDisplayName> _cache;

    public static void Init()
    {
      var cache = new List<ClassPropertyDisplayName>();

      foreach (var c in AppDomain.CurrentDomain.GetAssemblies()
        .Where(w => w.FullName.StartsWith("Expert"))
        .SelectMany(assembly =>
        {
          try
          {
            return assembly.GetTypes();
          }
          catch (ReflectionTypeLoadException ex)
          {
            // When some types fail to load, the types that did load are still scanned; the null
            // entries mark the ones that failed.
            return ex.Types.Where(type => type != null);
          }
        })
        .Where(type => type != null)
        .Where(t => t.IsClass && !t.IsAbstract && t.IsSubclassOf(typeof(BaseModel)))
        .Where(w => !w.IsSubclassOf(typeof(ExpertModels.Parameters.BaseEntityParameterModel)))
        .Where(w => w.Name.StartsWith("Doc")))
      {
        string displayName = c.GetCustomAttribute<DisplayAttribute>()?.Name ?? c.Name;
        ProcessProperties(c, displayName, c.Name, cache);
      }

      // The field is set only after the whole list is built, so Get never returns a partly filled
      // list, and a later Init call replaces it entirely.
      _cache = cache;
    }

    public static List<ClassPropertyDisplayName> Get()
    {
      if (_cache is not null) return _cache;
      Init();
      return _cache;
    }

    private static void ProcessProperties(Type type, string parentDisplayName, string parentPath, List<ClassPropertyDisplayName> result)
    {
      var skipProperties = new HashSet<string>
          {
              "Id", "Created", "CreatedBy", "OptimisticLockField", "GlIcon", "HeaderId", "CreatedIndex", "Code1C"
          };

      foreach (var prop in type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                                .Where(w => !skipProperties.Contains(w.Name)))
      {
        // The Display name is used when present, otherwise the member name. For example, class
        // DocX with Display "Акт" and property Vin without a Display attribute gives path
        // "DocX|Vin" and display "Акт -> Vin".
        var propDisplayName = prop.GetCustomAttribute<DisplayAttribute>()?.Name ?? prop.Name;             
        var displayNameChain = $"{parentDisplayName} -> {propDisplayName}";
        var propChain = $"{parentPath}|{prop.Name}";

        result.Add(new ClassPropertyDisplayName
        {
          ClassProperty = propChain,
          DisplayName = displayNameChain
        });

        // Рекурсия для вложенных классов
        var srcAttr = prop.GetCustomAttribute<SourceAttribute>();
        if (srcAttr is not null)
          ProcessProperties(srcAttr.Type, displayNameChain.Trim().Trim('#'), propChain, result);         
      }
    }
  }
}
