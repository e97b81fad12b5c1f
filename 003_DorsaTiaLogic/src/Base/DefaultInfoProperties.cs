namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// Keys of Clip.AdditionalInfo.
    /// </summary>
    public static class DefaultInfoProperties
    {
        public const string Count = "Count";
        public const string ImageSize = "ImageSize";
    }
}
