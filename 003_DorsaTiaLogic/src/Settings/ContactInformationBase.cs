namespace DorsaTia.Logic.Settings
{
    public static class ContactInformationBase
    {
        /// <summary>
        /// White and dark variants of the GUID clip type icon, by resource name.
        /// </summary>
        public const string ClipTypeIconGuidWhite = "ic_action_lightbulb";
        public const string ClipTypeIconGuidDark = "ic_action_idea";
    }
}
