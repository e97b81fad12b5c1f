/*
 * Keyboard input events: Ctrl pressed twice or three times, held or released, the arrows, Esc,
 * Enter, Delete, Ctrl+C, Ctrl+D and Ctrl+V, Ctrl+C held, and numbers and letters passed as
 * strings. Each event has a public Fire method, so any holder of the service can raise it, plus a
 * call that simulates the paste shortcut.
 */
using System;

namespace DorsaTia.Core.Services
{
    public interface IKeyboardService
    {
        event EventHandler CtrlDoublePressed;
        event EventHandler CtrlTriplePressed;
        event EventHandler CtrlHoldDown;
        event EventHandler CtrlReleased;
        event EventHandler UpPressed;
        event EventHandler DownPressed;
        event EventHandler LeftPressed;
        event EventHandler RightPressed;
        event EventHandler EscPressed;
        event EventHandler EnterPressed;
        event EventHandler<string> NumberPressed;
        event EventHandler<string> LetterPressed;
        event EventHandler DeletePressed;
        event EventHandler CtrlCPressed;
        event EventHandler CtrlDPressed;
        event EventHandler CtrlVPressed;
        event EventHandler CtrlCHoldDown;

        /// <summary>
        /// In KeyboardServiceBase this is set by FireCtrlHoldDown and cleared by FireCtrlReleased.
        /// </summary>
        bool IsCtrlHoldDown { get; }

        void FireCtrlDoublePressed();
        void FireCtrlTriplePressed();
        void FireCtrlHoldDown();
        void FireCtrlReleased();
        void FireUpPressed();
        void FireDownPressed();
        void FireLeftPressed();
        void FireRightPressed();
        void FireEscPressed();
        void FireEnterPressed();
        void FireNumberPressed(string number);
        void FireLetterPressed(string letter);
        void FireDeletePressed();
        void FireCtrlCPressed();
        void FireCtrlDPressed();
        void FireCtrlVPressed();
        void FireCtrlCHoldDown();
        void SimulatePastingShortcut();
    }
}
