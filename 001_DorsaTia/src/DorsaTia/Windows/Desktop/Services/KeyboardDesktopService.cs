/*
 * Turns low-level keyboard hook notifications into the application's keyboard events and sends
 * simulated paste keystrokes back through that same hook. The constructor creates one KeyboardHook
 * and routes its Ctrl gesture events into the base class's Fire methods, so subscribers only ever
 * deal with base-class events. IKeyboardService and IKeyboardHook are implemented explicitly, and
 * each member forwards to the matching base-class event, property or method. This keeps a single
 * event list and hook per instance whichever interface a caller uses.
 */
using DorsaTia.Core.Services;
using DorsaTia.Logic.Engine;
using DorsaTia.Win.Common.Engine;
using System;
using System.Windows.Forms;

namespace DorsaTia.Windows.Desktop.Services
{
    public class KeyboardDesktopService : KeyboardServiceBase, IKeyboardService, IKeyboardHook
    {
        #region Fields

        /// <summary>
        /// The one hook owned by this service; the subscription lambdas capture this instance, so
        /// the hook and the service stay tied together for their lifetime.
        /// </summary>
        private readonly KeyboardHook keyboardHook;        

        #endregion

        #region Constructors

        public KeyboardDesktopService()
        {
            // The hook must exist before its events can be subscribed, so it is created first and
            // then every handler is attached inside the constructor.
            keyboardHook = new KeyboardHook();            
            keyboardHook.CtrlDoublePressed += (sender, args) => FireCtrlDoublePressed();
            keyboardHook.CtrlTriplePressed += (sender, args) => FireCtrlTriplePressed();
            keyboardHook.CtrlHoldDown += (sender, args) => FireCtrlHoldDown();
            keyboardHook.CtrlReleased += (sender, args) => FireCtrlReleased();            
            // The long Ctrl+letter gesture is passed on only for C; for example, a long Ctrl+X
            // raises nothing here.
            keyboardHook.CtrlLetterLong += (sender, args) =>
            {
                if (args.Key == Keys.C)
                {
                    FireCtrlCHoldDown();
                }
            };            
        }        

        #endregion

        #region Interface implementations

        /// <summary>
        /// Paste simulation goes through the same hook that listens for keys, rather than through a
        /// separate input path.
        /// </summary>
        public override void SimulatePastingShortcut()
        {
            keyboardHook.SimulateCtrlVSequence();
        }

        /// <summary>
        /// The clip model pastes through the same hook, so only one keyboard hook is installed.
        /// </summary>
        void IKeyboardHook.SimulateCtrlVSequence()
        {
            SimulatePastingShortcut();
        }

        /// <summary>
        /// Adding or removing a handler through the interface changes the base-class event itself,
        /// so handlers added through IKeyboardService and through the class share one invocation
        /// list.
        /// </summary>
        event EventHandler IKeyboardService.CtrlDoublePressed 
        {
            add { CtrlDoublePressed += value; }
            remove { CtrlDoublePressed -= value; }
        }

        event EventHandler IKeyboardService.CtrlTriplePressed
        {
            add { CtrlTriplePressed += value; }
            remove { CtrlTriplePressed -= value; }
        }

        event EventHandler IKeyboardService.CtrlHoldDown
        {
            add { CtrlHoldDown += value; }
            remove { CtrlHoldDown -= value; }
        }

        event EventHandler IKeyboardService.CtrlReleased
        {
            add { CtrlReleased += value; }
            remove { CtrlReleased -= value; }
        }        

        /// <summary>
        /// The constructor wires no hook event to the arrow, Esc, Enter, number, letter, Delete or
        /// Ctrl+C/D/V events; they reach subscribers when a caller invokes the matching Fire method
        /// below.
        /// </summary>
        event EventHandler IKeyboardService.UpPressed
        {
            add { UpPressed += value; }
            remove { UpPressed -= value; }
        }

        event EventHandler IKeyboardService.DownPressed
        {
            add { DownPressed += value; }
            remove { DownPressed -= value; }
        }

        event EventHandler IKeyboardService.LeftPressed
        {
            add { LeftPressed += value; }
            remove { LeftPressed -= value; }
        }

        event EventHandler IKeyboardService.RightPressed
        {
            add { RightPressed += value; }
            remove { RightPressed -= value; }
        }

        event EventHandler IKeyboardService.EscPressed
        {
            add { EscPressed += value; }
            remove { EscPressed -= value; }
        }

        event EventHandler IKeyboardService.EnterPressed
        {
            add { EnterPressed += value; }
            remove { EnterPressed -= value; }
        }

        /// <summary>
        /// Number and letter events carry the key as a string argument, which the Fire methods
        /// further down pass through unchanged.
        /// </summary>
        event EventHandler<string> IKeyboardService.NumberPressed
        {
            add { NumberPressed += value; }
            remove { NumberPressed -= value; }
        }

        event EventHandler<string> IKeyboardService.LetterPressed
        {
            add { LetterPressed += value; }
            remove { LetterPressed -= value; }
        }

        event EventHandler IKeyboardService.DeletePressed
        {
            add { DeletePressed += value; }
            remove { DeletePressed -= value; }
        }

        event EventHandler IKeyboardService.CtrlCPressed
        {
            add { CtrlCPressed += value; }
            remove { CtrlCPressed -= value; }
        }

        event EventHandler IKeyboardService.CtrlDPressed
        {
            add { CtrlDPressed += value; }
            remove { CtrlDPressed -= value; }
        }

        event EventHandler IKeyboardService.CtrlVPressed
        {
            add { CtrlVPressed += value; }
            remove { CtrlVPressed -= value; }
        }

        event EventHandler IKeyboardService.CtrlCHoldDown
        {
            add { CtrlCHoldDown += value; }
            remove { CtrlCHoldDown -= value; }
        }

        #endregion

        /// <summary>
        /// Reports the base-class Ctrl hold state through the interface without storing a second
        /// copy.
        /// </summary>
        bool IKeyboardService.IsCtrlHoldDown => IsCtrlHoldDown;

        /// <summary>
        /// The explicit Fire methods let code that holds only an IKeyboardService raise the same
        /// events the hook would raise. For example, calling FireCtrlDoublePressed here gives
        /// subscribers the same result as a Ctrl double press detected by the hook.
        /// </summary>
        void IKeyboardService.FireCtrlDoublePressed()
        {
            FireCtrlDoublePressed();
        }

        void IKeyboardService.FireCtrlTriplePressed()
        {
            FireCtrlTriplePressed();
        }

        void IKeyboardService.FireCtrlHoldDown()
        {
            FireCtrlHoldDown();
        }

        void IKeyboardService.FireCtrlReleased()
        {
            FireCtrlReleased();
        }

        void IKeyboardService.FireUpPressed()
        {
            FireUpPressed();
        }

        void IKeyboardService.FireDownPressed()
        {
            FireDownPressed();
        }

        void IKeyboardService.FireLeftPressed()
        {
            FireLeftPressed();
        }

        void IKeyboardService.FireRightPressed()
        {
            FireRightPressed();
        }

        void IKeyboardService.FireEscPressed()
        {
            FireEscPressed();
        }

        void IKeyboardService.FireEnterPressed()
        {
            FireEnterPressed();
        }

        void IKeyboardService.FireNumberPressed(string number)
        {
            FireNumberPressed(number);
        }

        void IKeyboardService.FireLetterPressed(string letter)
        {
            FireLetterPressed(letter);
        }

        void IKeyboardService.FireDeletePressed()
        {
            FireDeletePressed();
        }

        void IKeyboardService.FireCtrlCPressed()
        {
            FireCtrlCPressed();
        }

        void IKeyboardService.FireCtrlDPressed()
        {
            FireCtrlDPressed();
        }

        void IKeyboardService.FireCtrlVPressed()
        {
            FireCtrlVPressed();
        }

        /// <summary>
        /// Same call the constructor makes when the hook reports a long Ctrl+C, so a manual call
        /// and a detected gesture can't be told apart by subscribers.
        /// </summary>
        void IKeyboardService.FireCtrlCHoldDown()
        {
            FireCtrlCHoldDown();
        }
    }
}
