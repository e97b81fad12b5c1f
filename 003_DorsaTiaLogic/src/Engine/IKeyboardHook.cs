/*
 * Exposes one call, SimulateCtrlVSequence, for keyboard input the model triggers.
 */
namespace DorsaTia.Logic.Engine
{
    public interface IKeyboardHook
    {
        void SimulateCtrlVSequence();
    }
}
