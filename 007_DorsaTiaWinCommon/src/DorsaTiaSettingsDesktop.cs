/*
 * Wraps another IDorsaTiaSettings instance and stores nothing itself: each property getter reads
 * from the wrapped object, and each setter writes through and saves at once, but only when the new
 * value differs from the stored one. SetBuiltInSettings must be called before any property or Save
 * is used, because every accessor dereferences the wrapped reference. The four keyboard-shortcut
 * toggles also raise a change event after saving, carrying the new value. The string-keyed getters
 * and setters inherited from DorsaTiaSettings throw, so callers must use the typed properties.
 */
using System;
using DorsaTia.AppBase;
using DorsaTia.Logic;

namespace DorsaTia.Win.Common
{
    public class DorsaTiaSettingsDesktop : DorsaTiaSettings, IDorsaTiaSettings
    {
        /// <summary>
        /// Null until SetBuiltInSettings runs; any property access or Save before then throws
        /// NullReferenceException.
        /// </summary>
        private IDorsaTiaSettings builtInSettings;

        /// <summary>
        /// Leaves builtInSettings unset; the owner supplies it afterwards through
        /// SetBuiltInSettings.
        /// </summary>
        public DorsaTiaSettingsDesktop()
        {
        }

        /// <summary>
        /// Created lazily: the first read on an empty store generates an id and persists it, and
        /// later reads return that same id.
        /// </summary>
        public string AnonymousClientId
        {
            get
            {
                string id = builtInSettings.AnonymousClientId;
                // Both null and "" count as missing, so either one causes a new id to be
                // generated.
                if (!string.IsNullOrEmpty(id))
                {
                    return id;
                }

                // Guid.ToString() uses the default "D" format: 32 hex digits in five
                // hyphen-separated groups, 36 characters in all.
                var newId = Guid.NewGuid().ToString();
                // Assigns through this class's own setter rather than the field, so the new id is
                // saved before it is returned; without this, every read would produce a different
                // id.
                AnonymousClientId = newId;
                return newId;
            }
            set
            {
                // Returning early when unchanged avoids a Save call for a write that changes
                // nothing.
                if (builtInSettings.AnonymousClientId == value)
                {
                    return;
                }

                builtInSettings.AnonymousClientId = value;
                builtInSettings.Save();
            }
        }
        
        public bool StayOnTop
        {
            get
            {
                return builtInSettings.StayOnTop;
            }
            set
            {
                // Same write-through pattern as the other properties: compare, assign, then save
                // immediately, so each individual change is written to storage at once.
                if (builtInSettings.StayOnTop == value)
                {
                    return;
                }

                builtInSettings.StayOnTop = value;
                builtInSettings.Save();
            }
        }

        public bool WindowMode
        {
            get
            {
                return builtInSettings.WindowMode;
            }
            set
            {
                if (builtInSettings.WindowMode == value)
                {
                    return;
                }

                builtInSettings.WindowMode = value;
                builtInSettings.Save();
            }
        }

        public bool MiniView
        {
            get
            {
                return builtInSettings.MiniView;
            }
            set
            {
                if (builtInSettings.MiniView == value)
                {
                    return;
                }

                builtInSettings.MiniView = value;
                builtInSettings.Save();
            }
        }

        public bool ShortcutsHelpExpanded
        {
            get
            {
                return builtInSettings.ShortcutsHelpExpanded;
            }
            set
            {
                if (builtInSettings.ShortcutsHelpExpanded == value)
                {
                    return;
                }

                builtInSettings.ShortcutsHelpExpanded = value;
                builtInSettings.Save();
            }
        }

        public bool HistoryRecording
        {
            get
            {
                return builtInSettings.HistoryRecording;
            }
            set
            {
                if (builtInSettings.HistoryRecording == value)
                {
                    return;
                }

                builtInSettings.HistoryRecording = value;
                builtInSettings.Save();
            }
        }

        public bool ClipboardAutoMonitoring
        {
            get
            {
                return builtInSettings.ClipboardAutoMonitoring;
            }
            set
            {
                if (builtInSettings.ClipboardAutoMonitoring == value)
                {
                    return;
                }

                builtInSettings.ClipboardAutoMonitoring = value;
                builtInSettings.Save();
            }
        }

        public bool ShowIntro
        {
            get
            {
                return builtInSettings.ShowIntro;
            }
            set
            {
                if (builtInSettings.ShowIntro == value)
                {
                    return;
                }

                builtInSettings.ShowIntro = value;
                builtInSettings.Save();
            }
        }

        public bool ShowToolTips
        {
            get
            {
                return builtInSettings.ShowToolTips;
            }
            set
            {
                if (builtInSettings.ShowToolTips == value)
                {
                    return;
                }

                builtInSettings.ShowToolTips = value;
                builtInSettings.Save();
            }
        }

        public bool ShowSnapLimitationWarning
        {
            get
            {
                return builtInSettings.ShowSnapLimitationWarning;
            }
            set
            {
                if (builtInSettings.ShowSnapLimitationWarning == value)
                {
                    return;
                }

                builtInSettings.ShowSnapLimitationWarning = value;
                builtInSettings.Save();
            }
        }

        public double View3DSceneRotation
        {
            get
            {
                return builtInSettings.View3DSceneRotation;
            }
            set
            {
                // Tests for equality without ==, so equal values skip the save. If either value is
                // NaN, both comparisons are false and the set is skipped. For example, storing
                // 90.0 when 90.0 is already held does nothing, while 90.5 is written and saved.
                if (!(builtInSettings.View3DSceneRotation > value) && !(builtInSettings.View3DSceneRotation < value))
                {
                    return;
                }

                builtInSettings.View3DSceneRotation = value;
                builtInSettings.Save();
            }
        }

        /// <summary>
        /// Raised only from the EnableDoubleAlt setter, and only after a real change has been
        /// stored and saved.
        /// </summary>
        public event DorsaTiaBoolSettingsChangedEventHandler EnableDoubleAltChanged;

        public bool EnableDoubleAlt
        {
            get
            {
                return builtInSettings.EnableDoubleAlt;
            }
            set
            {
                if (builtInSettings.EnableDoubleAlt == value)
                {
                    return;
                }

                builtInSettings.EnableDoubleAlt = value;
                builtInSettings.Save();

                // A null event means nobody has subscribed. Handlers run synchronously inside the
                // setter and receive this object and the new value. If a handler throws, the value
                // has already been saved.
                if (EnableDoubleAltChanged != null)
                {
                    EnableDoubleAltChanged(this, new BoolValueChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Raised only after EnableDoubleCtrl actually changes and is saved.
        /// </summary>
        public event DorsaTiaBoolSettingsChangedEventHandler EnableDoubleCtrlChanged;

        public bool EnableDoubleCtrl
        {
            get
            {
                return builtInSettings.EnableDoubleCtrl;
            }
            set
            {
                if (builtInSettings.EnableDoubleCtrl == value)
                {
                    return;
                }

                builtInSettings.EnableDoubleCtrl = value;
                builtInSettings.Save();

                if (EnableDoubleCtrlChanged != null)
                {
                    EnableDoubleCtrlChanged(this, new BoolValueChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Raised only after EnableDoubleShift actually changes and is saved.
        /// </summary>
        public event DorsaTiaBoolSettingsChangedEventHandler EnableDoubleShiftChanged;

        public bool EnableDoubleShift
        {
            get
            {
                return builtInSettings.EnableDoubleShift;
            }
            set
            {
                if (builtInSettings.EnableDoubleShift == value)
                {
                    return;
                }

                builtInSettings.EnableDoubleShift = value;
                builtInSettings.Save();

                if (EnableDoubleShiftChanged != null)
                {
                    EnableDoubleShiftChanged(this, new BoolValueChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Raised only after EnableCtrlCLong actually changes and is saved.
        /// </summary>
        public event DorsaTiaBoolSettingsChangedEventHandler EnableCtrlCLongChanged;

        public bool EnableCtrlCLong
        {
            get
            {
                return builtInSettings.EnableCtrlCLong;
            }
            set
            {
                if (builtInSettings.EnableCtrlCLong == value)
                {
                    return;
                }

                builtInSettings.EnableCtrlCLong = value;
                builtInSettings.Save();

                if (EnableCtrlCLongChanged != null)
                {
                    // Subscribers get the new value in the event args, so they do not need to read
                    // the property back.
                    EnableCtrlCLongChanged(this, new BoolValueChangedEventArgs(value));
                }
            }
        }

        /// <summary>
        /// Window position and size are saved on every differing assignment, so a sequence of moves
        /// triggers one save per distinct value.
        /// </summary>
        public double Left
        {
            get
            {
                return builtInSettings.Left;
            }
            set
            {
                // Unlike View3DSceneRotation, this uses ==, and NaN == NaN is false, so assigning
                // NaN is never treated as unchanged and always writes and saves.
                if (builtInSettings.Left == value)
                {
                    return;
                }

                builtInSettings.Left = value;
                builtInSettings.Save();
            }
        }

        public double Top
        {
            get
            {
                return builtInSettings.Top;
            }
            set
            {
                if (builtInSettings.Top == value)
                {
                    return;
                }

                builtInSettings.Top = value;
                builtInSettings.Save();
            }
        }

        public double Width
        {
            get
            {
                return builtInSettings.Width;
            }
            set
            {
                if (builtInSettings.Width == value)
                {
                    return;
                }

                builtInSettings.Width = value;
                builtInSettings.Save();
            }
        }

        public double Height
        {
            get
            {
                return builtInSettings.Height;
            }
            set
            {
                if (builtInSettings.Height == value)
                {
                    return;
                }

                builtInSettings.Height = value;
                builtInSettings.Save();
            }
        }

        /// <summary>
        /// String == compares content, so assigning an equal string held in a different instance
        /// skips the save; null and "" count as different and trigger a write.
        /// </summary>
        public string DimensionMode
        {
            get
            {
                return builtInSettings.DimensionMode;
            }
            set
            {
                if (builtInSettings.DimensionMode == value)
                {
                    return;
                }

                builtInSettings.DimensionMode = value;
                builtInSettings.Save();
            }
        }

        /// <summary>
        /// Replaces the wrapped store without saving or raising any change events, even if the new
        /// store holds different values. Subscribers therefore learn nothing about values taken
        /// over this way.
        /// </summary>
        public void SetBuiltInSettings(IDorsaTiaSettings settings)
        {
            this.builtInSettings = settings;
        }

        /// <summary>
        /// The name-based accessors are unsupported here. All values are reached through the typed
        /// properties that forward to builtInSettings.
        /// </summary>
        public override bool GetBoolean(string settingName)
        {
            throw new NotSupportedException();
        }

        public override void SetBoolean(string settingName, bool settingValue)
        {
            throw new NotSupportedException();
        }

        public override string GetString(string settingName)
        {
            throw new NotSupportedException();
        }

        public override void SetString(string settingName, string settingValue)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Every setter already saves after a change, so this call forwards to the wrapped store's
        /// Save for callers that hold this object through the IDorsaTiaSettings interface.
        /// </summary>
        public void Save()
        {
            this.builtInSettings.Save();
        }
    }
}
