using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.Resources;

namespace Expert.Utils;

/// <summary>
/// Points the validation messages of System.ComponentModel.DataAnnotations at the program's own
/// resources (Resources/DataAnnotationsResources), so that [Required], [StringLength] and the like
/// report in Russian.
/// </summary>
public static class ResourceManagerHack
{
    public static void OverrideComponentModelAnnotationsResourceManager()
    {
        try
        {
            // The framework keeps its messages in an internal resource class whose cached
            // ResourceManager is a private static field.
            var resourcesType = typeof(ValidationAttribute).Assembly
                .GetType("System.ComponentModel.DataAnnotations.Resources.DataAnnotationsResources");
            var field = resourcesType?.GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(ResourceManager));
            field?.SetValue(null, Properties.DataAnnotationsResources.ResourceManager);
            if (field != null || resourcesType == null)
                return;

            // Mono's build keeps them as constants of that class, and each attribute's constructor
            // hands the base a lambda cached in a static field: the caches, filled by a first
            // construction, are pointed at the program's message under the constant's name.
            var rm = Properties.DataAnnotationsResources.ResourceManager;
            var names = resourcesType.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral)
                .GroupBy(f => (string)f.GetRawConstantValue()).ToDictionary(g => g.Key, g => g.First().Name);
            foreach (var type in resourcesType.Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ValidationAttribute)) && !t.IsAbstract))
            {
                foreach (var ctor in type.GetConstructors())
                    try { ctor.Invoke(ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); }
                    catch (TargetInvocationException) { }
                foreach (var cache in type.GetFields(BindingFlags.NonPublic | BindingFlags.Static).Where(f => f.FieldType == typeof(Func<string>)))
                    if (cache.GetValue(null) is Func<string> message && names.TryGetValue(message(), out var name) && rm.GetString(name) != null)
                        cache.SetValue(null, new Func<string>(() => rm.GetString(name)));
            }
        }
        catch (Exception e)
        {
            Program.Log.Warn(e, "Не удалось подменить ресурсы DataAnnotations");
        }
    }
}
