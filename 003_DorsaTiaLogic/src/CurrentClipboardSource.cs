namespace DorsaTia.Logic
{
    /// <summary>
    /// Where a new current clip came from.
    /// </summary>
    public enum CurrentClipboardSource
    {
        Unknown,
        Timestamps,
        Guids,
        LocalCopyButton,
        AnyButton,
        MisanixTyperclip
    }
}
