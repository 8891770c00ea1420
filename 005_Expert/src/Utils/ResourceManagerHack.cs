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
            // ResourceManager is a private static field; an assembly without that class (Mono's
            // own build of DataAnnotations) is left as it is.
            var resourcesType = typeof(ValidationAttribute).Assembly
                .GetType("System.ComponentModel.DataAnnotations.Resources.DataAnnotationsResources");
            var field = resourcesType?.GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                .FirstOrDefault(f => f.FieldType == typeof(ResourceManager));
            field?.SetValue(null, Properties.DataAnnotationsResources.ResourceManager);
        }
        catch (Exception e)
        {
            Program.Log.Warn(e, "Не удалось подменить ресурсы DataAnnotations");
        }
    }
}
