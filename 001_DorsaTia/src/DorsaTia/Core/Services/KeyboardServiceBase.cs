/*
 * Base for keyboard services: a derived class detects keys and calls the protected Fire methods,
 * each raising the matching event. Only the Ctrl hold and release pair also keep state, in
 * IsCtrlHoldDown, and simulating the paste shortcut is left to the derived class.
 */
using System;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// Raises the keyboard events. IsCtrlHoldDown is true from CtrlHoldDown until CtrlReleased.
    /// </summary>
    public abstract class KeyboardServiceBase
    {
        /// <summary>
        /// Each is raised synchronously on whatever thread calls its Fire method.
        /// </summary>
        public event EventHandler CtrlDoublePressed;
        public event EventHandler CtrlTriplePressed;
        public event EventHandler CtrlHoldDown;
        public event EventHandler CtrlReleased;
        public event EventHandler UpPressed;
        public event EventHandler DownPressed;
        public event EventHandler LeftPressed;
        public event EventHandler RightPressed;
        public event EventHandler EscPressed;
        public event EventHandler EnterPressed;
        public event EventHandler DeletePressed;
        public event EventHandler CtrlCPressed;
        public event EventHandler CtrlDPressed;
        public event EventHandler CtrlVPressed;
        public event EventHandler CtrlCHoldDown;
        public event EventHandler<string> NumberPressed;
        public event EventHandler<string> LetterPressed;

        /// <summary>
        /// Only FireCtrlHoldDown and FireCtrlReleased change it; FireCtrlCHoldDown does not.
        /// </summary>
        protected bool IsCtrlHoldDown { get; private set; }

        /// <summary>
        /// Left to derived classes; nothing in this class calls it.
        /// </summary>
        public abstract void SimulatePastingShortcut();

        protected void FireCtrlDoublePressed()
        {
            // The null-conditional reads the delegate once, so firing with no subscribers is a
            // no-op and an unsubscribe in between cannot cause a null reference.
            CtrlDoublePressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireCtrlTriplePressed()
        {
            CtrlTriplePressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireCtrlHoldDown()
        {
            // Set before raising so that handlers already read true.
            IsCtrlHoldDown = true;
            CtrlHoldDown?.Invoke(this, EventArgs.Empty);
        }

        protected void FireCtrlReleased()
        {
            // Cleared before raising so that handlers already read false.
            IsCtrlHoldDown = false;
            CtrlReleased?.Invoke(this, EventArgs.Empty);
        }

        protected void FireUpPressed()
        {
            UpPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireDownPressed()
        {
            DownPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireLeftPressed()
        {
            LeftPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireRightPressed()
        {
            RightPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireEscPressed()
        {
            EscPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireEnterPressed()
        {
            EnterPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireDeletePressed()
        {
            DeletePressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireCtrlCPressed()
        {
            CtrlCPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireCtrlDPressed()
        {
            CtrlDPressed?.Invoke(this, EventArgs.Empty);
        }

        protected void FireCtrlVPressed()
        {
            CtrlVPressed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises CtrlCHoldDown only; there is no matching release event.
        /// </summary>
        protected void FireCtrlCHoldDown()
        {
            CtrlCHoldDown?.Invoke(this, EventArgs.Empty);
        }

        protected void FireNumberPressed(string number)
        {
            // The string reaches handlers unchanged; nothing here checks that it is a digit.
            NumberPressed?.Invoke(this, number);
        }

        protected void FireLetterPressed(string letter)
        {
            // Passed through as given, with no check that it is a letter.
            LetterPressed?.Invoke(this, letter);
        }
    }
}
