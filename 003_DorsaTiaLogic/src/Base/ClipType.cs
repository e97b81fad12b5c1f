namespace DorsaTia.Logic.Base
{
    /// <summary>
    /// All and None are filter values that match every clip.
    /// </summary>
    public enum ClipType
    {
        All,
        None,
        Text,
        Email,
        Www,
        Guid,
        Image,
        Timestamp
    }
}
