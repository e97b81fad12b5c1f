/*
 * Exposes one read-only object, Tag, to whatever uses an implementer.
 */
namespace DorsaTia.Logic.Base
{
    public interface ISwitcher
    {
        object Tag { get; }
    }
}
