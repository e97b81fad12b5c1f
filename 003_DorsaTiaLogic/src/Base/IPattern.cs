/*
 * Exposes a pattern as read-only text through its Pattern property.
 */
namespace DorsaTia.Logic.Base
{
    public interface IPattern
    {
        string Pattern { get; }
    }
}
