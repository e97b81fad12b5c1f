namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// Clipboard format names, equal to the Windows Forms DataFormats names.
    /// </summary>
    public static class ClipBoardUtils
    {
        public const string DataFormatAnsi = "Text";
        public const string DataFormatUnicode = "UnicodeText";
        public const string DataFormatImage = "Bitmap";
    }
}
