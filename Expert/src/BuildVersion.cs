/*
 * Holds the application build version as a compile-time string constant.
 */
namespace Expert;

internal static class BuildVersion
{
    public const string Version = "1.261119.1649";
}
