/*
 * Names the four shortcut choices Ctrl, CtrlCtrl, CtrlCtrlCtrl and Shift.
 */
namespace DorsaTia.Logic
{
    public enum DorsaTiaShortcut
    {
        Ctrl,
        CtrlCtrl,
        CtrlCtrlCtrl,
        Shift
    }
}
