/*
 * An abstract filter base that adds nothing to FilterBase.
 */
namespace DorsaTia.Logic.ControlsBase
{
    public abstract class IconButtonBase : FilterBase
    {
    }
}
