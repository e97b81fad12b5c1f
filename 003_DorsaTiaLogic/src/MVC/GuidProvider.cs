namespace DorsaTia.Logic.MVC
{
    internal static class GuidProvider
    {
        /// <summary>
        /// The empty pattern: every GUID starts with it.
        /// </summary>
        public const string PatternCustom = "";
    }
}
