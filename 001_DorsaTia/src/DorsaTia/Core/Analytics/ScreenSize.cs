/*
 * Empty value type in the analytics namespace, with no fields or members.
 */
namespace DorsaTia.Core.Analytics
{
    public struct ScreenSize
    {
    }
}
