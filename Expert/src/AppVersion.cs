/*
 * Exposes a fixed application version string used in update prompts and logs.
 */
namespace Expert
{
    public static class AppVersion
    {
        private const string ApplicationVersion = "1.261119.1649";

        public static string Version => ApplicationVersion;
    }
}
