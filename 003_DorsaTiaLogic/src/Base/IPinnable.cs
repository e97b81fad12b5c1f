/*
 * Declares no members; it serves only as a marker type.
 */
namespace DorsaTia.Logic.Base
{
    public interface IPinnable
    {
    }
}
