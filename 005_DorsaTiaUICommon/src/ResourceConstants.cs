namespace DorsaTia.UI.Common
{
    /// <summary>
    /// Resource keys shared by code and XAML.
    /// </summary>
    public static class ResourceConstants
    {
        public const string GridTopBarHeight = "GridTopBarHeight";
    }
}
