/*
 * Another abstract FilterBase subclass that declares no members.
 */
namespace DorsaTia.Logic.ControlsBase
{
    public abstract class IconImageButtonBase : FilterBase
    {
    }
}
