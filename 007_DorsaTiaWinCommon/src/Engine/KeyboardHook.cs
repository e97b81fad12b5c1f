/*
 * Installs a global low-level keyboard hook that watches Control, Shift, Alt, Insert, C and X, and
 * turns their events into higher-level events: a modifier held past a time limit, its release, a
 * double or triple press of the same modifier, and C or X held with Control. HookProc runs for
 * each keystroke, filters it, and passes key-downs and key-ups to handlers that share a set of
 * timestamp fields describing the current press sequence. A double press is confirmed only by a
 * short-lived watcher thread, which waits out the time limit and, unless a triple press came in
 * meanwhile, queues the event to the dispatcher of the thread that built the hook. The class can
 * also inject a Ctrl+V keystroke and pauses its own tracking while it does so.
 */
using DorsaTia.Win.Common.Native;
using DorsaTia.Logic.Engine;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;

namespace DorsaTia.Win.Common.Engine
{
    public class KeyboardHook :
        IKeyboardHook
    {
        /// <summary>
        /// Loads a handle to Kernel32 to pass as the hook module. With thread id 0, a
        /// WH_KEYBOARD_LL hook receives keyboard input for the whole desktop, and Windows calls
        /// HookProc on this constructing thread, which needs a message loop for that. Either
        /// failure throws a Win32Exception built from the last Win32 error.
        /// </summary>
        public KeyboardHook()
        {
            IntPtr kernel32 = NativeMethods.LoadLibrary("Kernel32");

            if (kernel32 == IntPtr.Zero)
            {
                throw (new Win32Exception());
            }

            // The delegate is stored in a field before it is handed to native code, so the garbage
            // collector cannot reclaim it while the hook still calls through it.
            _windowsHookCallback = HookProc;
            _hookHandle = NativeMethods.SetWindowsHookEx(
                WH_KEYBOARD_LL, 
                _windowsHookCallback, kernel32, 0);
            if (_hookHandle == IntPtr.Zero)
            {
                throw (new Win32Exception());
            }
        }

        /// <summary>
        /// Removes the hook when the object is finalized; zeroing the handle makes any later pass
        /// return at once.
        /// </summary>
        ~KeyboardHook()
        {
            if (_hookHandle == IntPtr.Zero)
            {
                return;
            }

            NativeMethods.UnhookWindowsHookEx(_hookHandle);
            _hookHandle = IntPtr.Zero;
        }

        /// <summary>
        /// Lock-free subscription: the loop reads the current delegate list, builds a new one with
        /// the handler added, and swaps it in only if the field still holds the list it read. If
        /// another thread changed the field meanwhile, CompareExchange returns that newer list and
        /// the loop retries from it. Every event below uses the same pattern.
        /// </summary>
        public event KeyboardHookEventHandler ShiftHoldDown
        {
            add
            {
                KeyboardHookEventHandler handler = _shiftHoldDown;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _shiftHoldDown, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            // Same loop with Delegate.Remove; removing a handler that was never added leaves the
            // list unchanged, so the exchange succeeds on the first pass.
            remove
            {
                KeyboardHookEventHandler handler = _shiftHoldDown;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _shiftHoldDown, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler ShiftReleased
        {
            add
            {
                KeyboardHookEventHandler handler = _shiftReleased;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _shiftReleased, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _shiftReleased;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _shiftReleased, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler CtrlHoldDown
        {
            add
            {
                KeyboardHookEventHandler handler = _ctrlHoldDown;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlHoldDown, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _ctrlHoldDown;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlHoldDown, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler CtrlReleased
        {
            add
            {
                KeyboardHookEventHandler handler = _ctrlReleased;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlReleased, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _ctrlReleased;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlReleased, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler CtrlLetterLong
        {
            add
            {
                KeyboardHookEventHandler handler = _ctrlLetterLong;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlLetterLong, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _ctrlLetterLong;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlLetterLong, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler CtrlDoublePressed
        {
            add
            {
                KeyboardHookEventHandler handler = _ctrlDoublePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlDoublePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _ctrlDoublePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlDoublePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler CtrlTriplePressed
        {
            add
            {
                KeyboardHookEventHandler handler = _ctrlTriplePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlTriplePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _ctrlTriplePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _ctrlTriplePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler ShiftDoublePressed
        {
            add
            {
                KeyboardHookEventHandler handler = _shiftDoublePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _shiftDoublePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _shiftDoublePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _shiftDoublePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        public event KeyboardHookEventHandler AltDoublePressed
        {
            add
            {
                KeyboardHookEventHandler handler = _altDoublePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Combine(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _altDoublePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }

            remove
            {
                KeyboardHookEventHandler handler = _altDoublePressed;
                KeyboardHookEventHandler oldHandler;
                do
                {
                    oldHandler = handler;
                    var newHandler = (KeyboardHookEventHandler)Delegate.Remove(oldHandler, value);
                    handler = Interlocked.CompareExchange(ref _altDoublePressed, newHandler, oldHandler);
                } while (handler != oldHandler);
            }
        }

        /// <summary>
        /// While true, HookProc forwards every event without tracking it; SimulateCtrlVKeyPress
        /// sets it around its injected keystrokes.
        /// </summary>
        public bool Paused
        {
            get { return _paused; }
            set { _paused = value; }
        }

        /// <summary>
        /// Checks both the top-row digit range and the numeric keypad range, each contiguous in the
        /// WPF Key enum.
        /// </summary>
        public static bool KeyIsNumeric(Key key)
        {
            return (Key.D0 <= key && key <= Key.D9)
                   || (Key.NumPad0 <= key && key <= Key.NumPad9);
        }

        /// <summary>
        /// Letters A to Z form one contiguous range in Key.
        /// </summary>
        public static bool KeyIsAlphaNumeric(Key key)
        {
            return (Key.A <= key && key <= Key.Z) || KeyIsNumeric(key);
        }

        public static bool KeyIsAlphaNumericOrSpace(Key key)
        {
            return (Key.Space == key) || (KeyIsAlphaNumeric(key));
        }

        /// <summary>
        /// Precondition: KeyIsNumeric(key) is true. Top-row digits sort before keypad digits in
        /// Key, so any key up to D9 is offset from D0 and the rest from NumPad0; for example, D7
        /// gives 7 and NumPad3 gives 3.
        /// </summary>
        public static int GetNumberFromNumKey(Key key)
        {
            return (int)key - (Key.D9 >= key ? (int)Key.D0 : (int)Key.NumPad0);
        }

        #region static methods

        /// <summary>
        /// Sends a key-down, waits 100 ms, then sends a key-up, blocking the calling thread for the
        /// pause.
        /// </summary>
        public static void SimulateKeyPress(System.Windows.Forms.Keys key)
        {
            KeyDown(key);
            Thread.Sleep(100);
            KeyUp(key);
        }

        #endregion

        /// <summary>
        /// Injects Control+V into whichever window has keyboard focus.
        /// </summary>
        public void SimulateCtrlVSequence()
        {
            SimulateCtrlVKeyPress(System.Windows.Forms.Keys.V);
        }

        #region private methods
        /// <summary>
        /// Injects a key-up only; no key-down is sent first.
        /// </summary>
        private static void ReleaseKey(System.Windows.Forms.Keys e)
        {
            KeyUp(e);
        }

        /// <summary>
        /// The byte cast keeps the low eight bits of the Keys value, which for plain key values is
        /// the virtual-key code. MapVirtualKey with map type 0 translates that code into its scan
        /// code, and keybd_event injects the key-up with both.
        /// </summary>
        private static void KeyUp(System.Windows.Forms.Keys e)
        {
            var vkey = (byte)e;
            var scanCode = (byte)NativeMethods.MapVirtualKey((uint)e, 0);

            NativeMethods.keybd_event(vkey, scanCode, KEYEVENTF_EXTENDEDKEY | KEYEVENTF_KEYUP, 0);
        }

        /// <summary>
        /// Same as KeyUp, but without the key-up flag.
        /// </summary>
        private static void KeyDown(System.Windows.Forms.Keys e)
        {
            var vkey = (byte)e;
            var scanCode = (byte)NativeMethods.MapVirtualKey((uint)e, 0);

            NativeMethods.keybd_event(vkey, scanCode, KEYEVENTF_EXTENDEDKEY, 0);
        }

        /// <summary>
        /// Sends key-ups for each Keys value that names Control, so that no form of the key stays
        /// logically pressed after an injected sequence.
        /// </summary>
        private static void KeyUp()
        {
            KeyUp(System.Windows.Forms.Keys.ControlKey);
            KeyUp(System.Windows.Forms.Keys.LControlKey);
            KeyUp(System.Windows.Forms.Keys.RControlKey);
            KeyUp(System.Windows.Forms.Keys.Control);
            ReleaseKey(System.Windows.Forms.Keys.ControlKey);
            ReleaseKey(System.Windows.Forms.Keys.LControlKey);
            ReleaseKey(System.Windows.Forms.Keys.RControlKey);
            ReleaseKey(System.Windows.Forms.Keys.Control);
        }

        private static string KeyCodeToName(uint key)
        {
            switch (key)
            {
                case VK_LCONTROL:
                    return "LeftControl";
                case VK_RCONTROL:
                    return "RightControl";
                case VK_LMENU:
                    return "RightMenu";
                case VK_RMENU:
                    return "LeftMenu";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Windows calls this for every keystroke on the desktop. No event is swallowed: every path
        /// ends in CallNextHookEx, so other hooks and the target window still receive it. The order
        /// of the handlers matters. A key-up first clears the letter-hold state. Then key-downs of
        /// watched modifiers advance the press sequence, key-ups of modifiers raise release events
        /// and record release times, and key-downs of C or X drive Control-hold detection.
        /// </summary>
        private int HookProc(int nCode, IntPtr wParam, ref KeyboardHookStructure lParam)
        {
            uint key = lParam.vkCode;
            bool isModifierKey = key == VK_INSERT
                                 || key == VK_LCONTROL
                                 || key == VK_RCONTROL
                                 || key == VK_LMENU
                                 || key == VK_RMENU
                                 || key == VK_LSHIFT
                                 || key == VK_RSHIFT;
            bool isRelevantKey = key == VK_C || key == VK_X;

            // Tolerate all unimportant or unrelated messages
            if (Paused || nCode < 0 || lParam.scanCode == HK_NOWINHOOK || (!isModifierKey && !isRelevantKey))
            {
                // A negative nCode must be passed on without processing. Events carrying the
                // HK_NOWINHOOK scan code are forwarded the same way.
                return NativeMethods.CallNextHookEx(_hookHandle, nCode, wParam, ref lParam);
            }

            // WM_SYSKEYDOWN arrives for Alt and for keys pressed while Alt is down, so both
            // messages count as key-downs. A key-up is read from the up bit in the flags rather
            // than from the message.
            bool isKeyDown = (wParam == _keyDown || wParam == _keyDownSystem);
            bool isKeyUp = (lParam.flags & KF_UP) != 0;

            // Any key-up of a watched key, modifiers included, ends a C or X hold, so the next
            // hold starts timing afresh.
            if (isKeyUp)
            {
                HandleLetterDownReset();
            }

            if (isKeyDown)
            {
                if (isModifierKey)
                {
                    HandleDoubleClickEvents(key, lParam.time);
                }
            }
            if (isKeyUp)
            {
                if (isModifierKey)
                {
                    HandleKeyUpEvents(key, lParam.time);
                }
            }
            if (isKeyDown)
            {
                if (isRelevantKey)
                {
                    HandleMultikeyDownEvents(key, lParam.time);
                }
            }
            return NativeMethods.CallNextHookEx(_hookHandle, nCode, wParam, ref lParam);
        }

        /// <summary>
        /// True when the first press of a sequence has been recorded but not yet released, that is,
        /// while the key is still held.
        /// </summary>
        private static bool IsFirstKeyTrigger(uint firstKeyDownTime, uint secondKeyDownTime)
        {
            return firstKeyDownTime > 0 && secondKeyDownTime == 0;
        }

        /// <summary>
        /// A time of zero means nothing has been recorded yet, so there is no timeout. The
        /// subtraction is unsigned and stays correct across a wrap of the millisecond tick count: a
        /// first time of 4294967000 and a later time of 100 give a difference of 396, which is over
        /// the 350 ms limit.
        /// </summary>
        private static bool IsTimeoutReached(uint firstKeyDownTime, uint keyDownTime)
        {
            if (firstKeyDownTime == 0)
            {
                return false;
            }

            uint diff = keyDownTime - firstKeyDownTime;

            return diff > MAXDOUBLECLICKTIME;
        }

        /// <summary>
        /// Advances the press sequence on each modifier key-down; a time of zero means that step
        /// has not happened yet. A trace with Control: a down at 1000 records the first key and
        /// time, and an up at 1100 (in HandleKeyUpEvents) records the first release. A down at 1200
        /// falls within 350 ms, so it becomes the second press and starts the watcher. If an up at
        /// 1300 and a down at 1400 follow, the third press raises the triple event and resets the
        /// sequence before the watcher wakes.
        /// </summary>
        private void HandleDoubleClickEvents(uint key, UInt32 time)
        {
            // The first pressed key is still held down
            if (IsFirstKeyTrigger(_firstCtrlDown, _firstCtrlUp))
            {
                if (_firstCtrlDown == 0)
                {
                    return;
                }
                // Auto-repeat key-downs keep arriving while a key is held. Once one arrives more
                // than 350 ms after the first press, any Control or Shift key-down raises a hold
                // event. The check uses the current key, not the first, so holding Control and
                // then pressing Shift raises ShiftHoldDown. Other keys fall through to the timeout
                // reset below.
                if (time - _firstCtrlDown > MAXDOUBLECLICKTIME)
                {
                    switch (key)
                    {
                        case VK_LCONTROL:
                        case VK_RCONTROL:
                            FireCtrlHoldDown();
                            return;

                        case VK_LSHIFT:
                        case VK_RSHIFT:
                            FireShiftHoldDown();
                            return;
                    }
                }
            }

            // A key-down more than 350 ms after the last counted press clears the sequence, so the
            // check below starts a new one with this press.
            if (IsTimeoutReached(_lastKeyDownTime, time))
            {
                HandleDoubleClickReset();
            }

            // Record time of first key down
            if (_firstCtrlDown == 0)
            {
                _firstCtrlKey = key;
                _firstCtrlDown = _lastKeyDownTime = time;
            }

            // Second press of the same key
            if (key == _firstCtrlKey
                && _firstCtrlDown > 0
                && _firstCtrlUp > 0
                && _secondCtrlDown == 0)
            {
                // The second press also refreshes _lastKeyDownTime, which the timeout check
                // measures from.
                _secondCtrlDown = _lastKeyDownTime = time;

                uint diff = _secondCtrlDown - _firstCtrlDown;
                if (diff > MAXDOUBLECLICKTIME)
                {
                    HandleDoubleClickReset();
                    return;
                }

                // A flag left by a triple press that came after the last watcher's check is
                // cleared, so it cannot suppress this double press.
                _ctrlDoubleClickFired = false;
                // The watcher decides between a double and a triple press once the time window has
                // passed. It runs on its own thread so the hook callback can return at once.
                _ctrlDoubleClickWatcher = new Thread(WatchDoubleClick);
                _ctrlDoubleClickWatcher.Name = "CtrlDoubleClickWatcher";
                _ctrlDoubleClickWatcher.Start();
            }

            // Third press of the same key
            if (key == _firstCtrlKey
                && _secondCtrlDown > 0
                && _secondCtrlUp > 0
                && _thirdCtrlDown == 0)
            {
                _thirdCtrlDown = _lastKeyDownTime = time;

                uint diff = _thirdCtrlDown - _secondCtrlDown;
                if (diff > MAXDOUBLECLICKTIME)
                {
                    HandleDoubleClickReset();
                    return;
                }

                // Raising the triple event sets _ctrlDoubleClickFired, which tells the
                // still-sleeping watcher not to raise a double press as well. The reset lets the
                // next key-down start a new sequence.
                FireCtrlTriplePressed();
                HandleDoubleClickReset();
            }
        }

        /// <summary>
        /// Runs on the hook thread, unlike the double-press events. The flag is set even when the
        /// first key is not Control, so a triple press of Shift or Alt suppresses the pending
        /// double press but raises nothing. Before the event, key-ups for both Control keys are
        /// injected.
        /// </summary>
        private void FireCtrlTriplePressed()
        {
            _ctrlDoubleClickFired = true;
            if (_firstCtrlKey == VK_LCONTROL
                || _firstCtrlKey == VK_RCONTROL)
            {
                ReleaseKey(System.Windows.Forms.Keys.LControlKey);
                ReleaseKey(System.Windows.Forms.Keys.RControlKey);
                if (_ctrlTriplePressed == null)
                {
                    return;
                }
                _ctrlTriplePressed(this, null);
            }
        }

        /// <summary>
        /// Detects C or X held with Control, relying on keyboard auto-repeat. The first key-down
        /// records its time, and the first repeat at least 350 ms later raises CtrlLetterLong. For
        /// example, with a down at 5000, the repeat at 5300 is too early and the one at 5400 fires.
        /// Later repeats are ignored until a key-up or a released Control resets the state.
        /// </summary>
        private void HandleMultikeyDownEvents(uint key, UInt32 time)
        {
            // The high bit is set for a pressed key, which makes the short value negative. The
            // asynchronous state is read, because this thread sees no key messages of other apps.
            bool isCtrlPressed = NativeMethods.GetAsyncKeyState(VK_CONTROL) < 0;

            // Control key was released again
            if (!isCtrlPressed)
            {
                HandleLetterDownReset();
                return;
            }

            // Record time of multikey down event
            if (_firstLetterDown == 0)
            {
                _firstLetterDown = time;
                return;
            }

            UInt32 dif = time - _firstLetterDown;
            if (dif < MAXDOUBLECLICKTIME || _letterDownFired)
            {
                return;
            }

            FireLetterLong(key);

            // Flag that multikey was fired, so that it is fired only once per hold
            _letterDownFired = true;
        }

        /// <summary>
        /// Release events fire for any Control or Shift key-up, independent of the press sequence.
        /// Release times are recorded only for the key that began the sequence, so releasing
        /// another key between presses does not complete a step.
        /// </summary>
        private void HandleKeyUpEvents(uint key, uint time)
        {
            switch (key)
            {
                // Ctrl released
                case VK_LCONTROL:
                case VK_RCONTROL:
                    FireCtrlReleased();
                    break;
                // Shift released
                case VK_LSHIFT:
                case VK_RSHIFT:
                    FireShiftReleased();
                    break;
            }

            // Record time of first key-up
            if (key == _firstCtrlKey
                && _firstCtrlDown > 0
                && _firstCtrlUp == 0)
            {
                _firstCtrlUp = time;
            }

            // Record time of second key-up
            if (key == _firstCtrlKey
                && _secondCtrlDown > 0
                && _secondCtrlUp == 0)
            {
                _secondCtrlUp = time;
            }
        }

        private void HandleLetterDownReset()
        {
            _firstLetterDown = 0;
            _letterDownFired = false;
        }

        /// <summary>
        /// Clears every step time but keeps _firstCtrlKey and _lastKeyDownTime; the zeroed
        /// first-press time lets the next key-down start a new sequence.
        /// </summary>
        private void HandleDoubleClickReset()
        {
            _firstCtrlDown = _firstCtrlUp = _secondCtrlDown = _secondCtrlUp = _thirdCtrlDown = 0;
        }

        /// <summary>
        /// Raises ShiftHoldDown once per hold, and only when a Control key began the sequence.
        /// _ctrlShiftDown stays set until a Shift key-up. With no subscriber, the flag is not set.
        /// </summary>
        private void FireShiftHoldDown()
        {
            if (_ctrlShiftDown || _shiftHoldDown == null || (_firstCtrlKey != VK_LCONTROL
                                                             && _firstCtrlKey != VK_RCONTROL))
            {
                return;
            }

            _ctrlShiftDown = true;
            _shiftHoldDown(this, null);
        }

        private void FireShiftReleased()
        {
            _ctrlShiftDown = false;
            if (_shiftReleased == null)
            {
                return;
            }

            _shiftReleased(this, null);
        }

        /// <summary>
        /// Same once-per-hold guard for Control, cleared by FireCtrlReleased.
        /// </summary>
        private void FireCtrlHoldDown()
        {
            if (_ctrlDown || _ctrlHoldDown == null || (_firstCtrlKey != VK_LCONTROL
                                                       && _firstCtrlKey != VK_RCONTROL)
                )
            {
                return;
            }

            _ctrlDown = true;
            _ctrlHoldDown(this, null);
        }

        private void FireCtrlReleased()
        {
            _ctrlDown = false;
            if (_ctrlReleased == null)
            {
                return;
            }

            _ctrlReleased(this, null);
        }

        /// <summary>
        /// The event args read the current modifier state when they are built.
        /// </summary>
        private void FireLetterLong(uint key)
        {
            if (_ctrlLetterLong == null)
            {
                return;
            }

            _ctrlLetterLong(this, new KeyboardHookEventArgs(key));
        }

        /// <summary>
        /// Runs on the dispatcher thread, queued by WatchDoubleClick.
        /// </summary>
        private void FireCtrlDoublePressed()
        {
            _ctrlDoublePressed(this, null);
        }

        /// <summary>
        /// Control goes down first so the target sees V pressed with Control held; afterwards every
        /// Control variant is released. Paused stays true until the keys have been sent, and while
        /// it is set HookProc forwards keystrokes without tracking them.
        /// </summary>
        private void SimulateCtrlVKeyPress(System.Windows.Forms.Keys key)
        {
            Paused = true;
            KeyDown(System.Windows.Forms.Keys.LControlKey);
            SimulateKeyPress(key);
            KeyUp();

            Paused = false;
        }

        /// <summary>
        /// Runs on its own thread, started by a second press. It sleeps for the whole window, then
        /// checks whether a triple press claimed the sequence. If not, it injects key-ups for both
        /// variants of the first key and queues the matching double-press event on the dispatcher
        /// captured at construction, so subscribers run on that thread. The first key selects the
        /// event: Control, Alt or Shift; an Insert sequence raises nothing.
        /// </summary>
        private void WatchDoubleClick()
        {
            Thread.Sleep(MAXDOUBLECLICKTIME);

            // Event was handled in the meanwhile
            if (_ctrlDoubleClickFired)
            {
                // The flag is consumed so that it does not affect the next sequence.
                _ctrlDoubleClickFired = false;
                return;
            }

            if (_firstCtrlKey == VK_LCONTROL
                || _firstCtrlKey == VK_RCONTROL
                )
            {
                ReleaseKey(System.Windows.Forms.Keys.LControlKey);
                ReleaseKey(System.Windows.Forms.Keys.RControlKey);
                if (_ctrlDoublePressed == null)
                {
                    return;
                }

                _disp.BeginInvoke(new Action(FireCtrlDoublePressed));
            }
            if (_firstCtrlKey == VK_LMENU
                || _firstCtrlKey == VK_RMENU
                 )
            {
                ReleaseKey(System.Windows.Forms.Keys.LMenu);
                ReleaseKey(System.Windows.Forms.Keys.RMenu);
                if (_altDoublePressed == null)
                {
                    return;
                }

                _disp.BeginInvoke(new Action(FireAltDoublePressed));
            }
            if (_firstCtrlKey == VK_LSHIFT
                || _firstCtrlKey == VK_RSHIFT
                )
            {
                ReleaseKey(System.Windows.Forms.Keys.LShiftKey);
                ReleaseKey(System.Windows.Forms.Keys.RShiftKey);
                if (_shiftDoublePressed == null)
                {
                    return;
                }

                _disp.BeginInvoke(new Action(FireShiftDoublePressed));
            }
        }
        private void FireAltDoublePressed()
        {
            _altDoublePressed(this, null);
        }

        private void FireShiftDoublePressed()
        {
            _shiftDoublePressed(this, null);
        }

        #endregion

        #region private member

        /// <summary>
        /// Hook type for a low-level keyboard hook in SetWindowsHookEx.
        /// </summary>
        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;
        private const int VK_CONTROL = 0x11;
        private const uint VK_INSERT = 0x2D;
        private const uint VK_C = 0x43;
        private const uint VK_X = 0x58;
        private const uint VK_LSHIFT = 0xA0;
        private const uint VK_RSHIFT = 0xA1;
        private const uint VK_LCONTROL = 0xA2;
        private const uint VK_RCONTROL = 0xA3;
        private const uint VK_LMENU = 0xA4;
        private const uint VK_RMENU = 0xA5;
        /// <summary>
        /// Up bit in the flags field of the low-level hook structure.
        /// </summary>
        private const uint KF_UP = 0x80;
        private const uint HK_NOWINHOOK = 541;
        private const uint KEYEVENTF_EXTENDEDKEY = 0x1;
        private const uint KEYEVENTF_KEYUP = 0x2;
        /// <summary>
        /// In milliseconds. It is the window for a second or third press, the threshold for a hold,
        /// and the watcher's sleep time.
        /// </summary>
        private const int MAXDOUBLECLICKTIME = 350;

        /// <summary>
        /// Set by a triple press, read and cleared by the watcher thread, and cleared again when a
        /// new second press starts a watcher.
        /// </summary>
        private bool _ctrlDoubleClickFired;

        /// <summary>
        /// Once-per-hold guards for ShiftHoldDown and CtrlHoldDown, each cleared by the matching
        /// release.
        /// </summary>
        private bool _ctrlShiftDown;
        private bool _ctrlDown;
        private bool _letterDownFired;
        private bool _paused;

        /// <summary>
        /// Virtual-key code of the key that began the current sequence; later presses and releases
        /// count only if they match it.
        /// </summary>
        private uint _firstCtrlKey;

        /// <summary>
        /// Hook timestamps in milliseconds for each step of the sequence; zero means the step has
        /// not happened.
        /// </summary>
        private uint _firstCtrlDown;
        private uint _firstCtrlUp;

        private uint _secondCtrlDown;
        private uint _secondCtrlUp;

        private uint _thirdCtrlDown;

        /// <summary>
        /// Time of the latest counted press, from which the timeout check measures.
        /// </summary>
        private uint _lastKeyDownTime;

        /// <summary>
        /// Time of the first C or X key-down in the current Control hold, or zero when there is
        /// none.
        /// </summary>
        private uint _firstLetterDown;

        /// <summary>
        /// Reference to the most recently started watcher.
        /// </summary>
        private Thread _ctrlDoubleClickWatcher;

        private KeyboardHookEventHandler _ctrlDoublePressed;
        private KeyboardHookEventHandler _ctrlHoldDown;
        private KeyboardHookEventHandler _ctrlLetterLong;
        private KeyboardHookEventHandler _ctrlReleased;
        private KeyboardHookEventHandler _ctrlTriplePressed;
        private KeyboardHookEventHandler _shiftDoublePressed;
        private KeyboardHookEventHandler _altDoublePressed;
        private KeyboardHookEventHandler _shiftHoldDown;
        private KeyboardHookEventHandler _shiftReleased;

        /// <summary>
        /// Message codes compared against the hook's wParam.
        /// </summary>
        private readonly IntPtr _keyDown = (IntPtr)WM_KEYDOWN;
        private readonly IntPtr _keyDownSystem = (IntPtr)WM_SYSKEYDOWN;
        /// <summary>
        /// Captured when the object is created, so double-press events are queued to the thread
        /// that created the hook.
        /// </summary>
        private readonly System.Windows.Threading.Dispatcher _disp = System.Windows.Threading.Dispatcher.CurrentDispatcher;
        private readonly WindowsHookCallback _windowsHookCallback;
        private IntPtr _hookHandle = IntPtr.Zero;

        #endregion
    }
}
