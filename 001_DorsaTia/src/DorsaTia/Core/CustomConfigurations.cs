/*
 * Holds the support site address as a compile-time string constant.
 */
namespace DorsaTia.Core
{
    public static class CustomConfigurations
    {
        public const string BugSite = "http://clipboard-manager.example/support";
    }
}
