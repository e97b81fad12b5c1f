/*
 * Marks a clip type filter as cloneable; it adds no members.
 */
namespace DorsaTia.Logic.Base
{
    public interface IClipTypeFilter : IDorsaTiaCloneable
    {
    }
}
