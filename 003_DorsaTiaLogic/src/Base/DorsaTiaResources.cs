/*
 * Fixed English preview texts, short and long, for a clip too large to show.
 */
namespace DorsaTia.Logic.Base
{
    public static class DorsaTiaResources
    {
        public const string ClipTooLargePreviewShort = "Clip too large";
        public const string ClipTooLargePreviewLong = "The clipboard content is too large to be shown.";
    }
}
