/*
 * Holds the program's settings in one SettingsEntry, which is read once when the service is built
 * and written back through ILocalDatabase.Save. Most setters go through the generic Set helper,
 * which compares the values, assigns, saves and then may raise an event; the three Facebook
 * setters skip that helper. The Desktop*Default values seed a new entry and are also exposed to
 * callers, as are the minimum sizes, which are never stored in the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DorsaTia.Core.Data;

namespace DorsaTia.Core.Services
{
    /// <summary>
    /// The settings, kept as one row of the local database and starting from the defaults below.
    /// Each change is saved at once, and each ...Changed event is raised when its value really
    /// changes. Setting a Facebook check always saves it and stamps its check time.
    /// </summary>
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Every Save goes here; Load is called only once, in the constructor.
        /// </summary>
        private readonly ILocalDatabase database;
        /// <summary>
        /// The one row that all properties read and write; it stays the same object for the
        /// service's lifetime, so each Save writes this instance, loaded or newly built.
        /// </summary>
        private readonly SettingsEntry entry;

        public SettingsService(ILocalDatabase database)
        {
            this.database = database;
            // Only the first loaded row is used. When there is none, the defaults stay in memory
            // and nothing is saved until a setter really changes a value. Members not set here
            // keep their type defaults, such as false for StayOnTop, 0 for ClipsUsed, null for
            // DropboxToken and DateTime.MinValue for the Facebook check times; the mini window
            // starts at the same left and top as the normal one.
            entry = database.Load<SettingsEntry>().FirstOrDefault() ?? new SettingsEntry
            {
                EnableTripleCtrl = true,
                EnableCtrlCHoldDown = true,
                ShowTooltips = true,
                ShowSplash = true,
                CustomGlobalHotkey = string.Empty,
                TimeServer = "127.0.0.1",
                DesktopLeft = DesktopLeftDefault,
                DesktopTop = DesktopTopDefault,
                DesktopWidth = DesktopWidthDefault,
                DesktopHeight = DesktopHeightDefault,
                DesktopLeftMini = DesktopLeftDefault,
                DesktopTopMini = DesktopTopDefault,
                DesktopWidthMini = DesktopWidthMiniDefault,
                DesktopHeightMini = DesktopHeightMiniDefault
            };
        }

        /// <summary>
        /// The args carry only the new value, so a handler that needs the old one must have kept it
        /// itself; settings without an event here, such as HideWhenInactive or the desktop bounds,
        /// change without notice.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<bool>> StayOnTopChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> HideFromTaskbarChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> EnableTripleCtrlChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> EnableCtrlCHoldDownChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> ExpandOnMouseHoverChanged;
        public event EventHandler<ValueChangedEventArgs<bool>> PopupOnMouseHoverChanged;
        public event EventHandler<ValueChangedEventArgs<DesktopUi>> DesktopUiChanged;
        public event EventHandler<ValueChangedEventArgs<string>> CustomGlobalHotkeyChanged;

        public bool StayOnTop
        {
            get { return entry.StayOnTop; }
            // Setting the value it already has does nothing: no save and no event.
            set { Set(entry.StayOnTop, value, v => entry.StayOnTop = v, StayOnTopChanged); }
        }

        public bool HideFromTaskbar
        {
            get { return entry.HideFromTaskbar; }
            set { Set(entry.HideFromTaskbar, value, v => entry.HideFromTaskbar = v, HideFromTaskbarChanged); }
        }

        public bool HideWhenInactive
        {
            get { return entry.HideWhenInactive; }
            // No handler is passed, so the change is saved but no one is notified.
            set { Set(entry.HideWhenInactive, value, v => entry.HideWhenInactive = v); }
        }

        public bool StartMinimized
        {
            get { return entry.StartMinimized; }
            set { Set(entry.StartMinimized, value, v => entry.StartMinimized = v); }
        }

        public bool EnableTripleCtrl
        {
            get { return entry.EnableTripleCtrl; }
            set { Set(entry.EnableTripleCtrl, value, v => entry.EnableTripleCtrl = v, EnableTripleCtrlChanged); }
        }

        public bool EnableCtrlCHoldDown
        {
            get { return entry.EnableCtrlCHoldDown; }
            set { Set(entry.EnableCtrlCHoldDown, value, v => entry.EnableCtrlCHoldDown = v, EnableCtrlCHoldDownChanged); }
        }

        public bool ShowTooltips
        {
            get { return entry.ShowTooltips; }
            set { Set(entry.ShowTooltips, value, v => entry.ShowTooltips = v); }
        }

        public bool ShowSplash
        {
            get { return entry.ShowSplash; }
            set { Set(entry.ShowSplash, value, v => entry.ShowSplash = v); }
        }

        public bool ExpandOnMouseHover
        {
            get { return entry.ExpandOnMouseHover; }
            set { Set(entry.ExpandOnMouseHover, value, v => entry.ExpandOnMouseHover = v, ExpandOnMouseHoverChanged); }
        }

        public bool PopupOnMouseHover
        {
            get { return entry.PopupOnMouseHover; }
            set { Set(entry.PopupOnMouseHover, value, v => entry.PopupOnMouseHover = v, PopupOnMouseHoverChanged); }
        }

        public DesktopUi DesktopUi
        {
            get { return entry.DesktopUi; }
            // SettingsViewModel.UiTypeDefault and UiTypeMini write through here; choosing the
            // layout that is already current raises no DesktopUiChanged.
            set { Set(entry.DesktopUi, value, v => entry.DesktopUi = v, DesktopUiChanged); }
        }

        public string CustomGlobalHotkey
        {
            get { return entry.CustomGlobalHotkey; }
            // Strings compare ordinally and case-sensitively, so "Ctrl+A" versus "ctrl+a" counts
            // as a change, and null differs from the empty-string default.
            set { Set(entry.CustomGlobalHotkey, value, v => entry.CustomGlobalHotkey = v, CustomGlobalHotkeyChanged); }
        }

        /// <summary>
        /// The host LicensingManager asks for the time; by default this machine.
        /// </summary>
        public string TimeServer
        {
            get { return entry.TimeServer; }
            set { Set(entry.TimeServer, value, v => entry.TimeServer = v); }
        }

        /// <summary>
        /// Doubles compare by exact value, so a move by even a fraction of a unit causes a save.
        /// </summary>
        public double DesktopLeft
        {
            get { return entry.DesktopLeft; }
            set { Set(entry.DesktopLeft, value, v => entry.DesktopLeft = v); }
        }

        public double DesktopTop
        {
            get { return entry.DesktopTop; }
            set { Set(entry.DesktopTop, value, v => entry.DesktopTop = v); }
        }

        public double DesktopWidth
        {
            get { return entry.DesktopWidth; }
            set { Set(entry.DesktopWidth, value, v => entry.DesktopWidth = v); }
        }

        public double DesktopHeight
        {
            get { return entry.DesktopHeight; }
            set { Set(entry.DesktopHeight, value, v => entry.DesktopHeight = v); }
        }

        /// <summary>
        /// These are separate from DesktopLeft and the others, so each layout keeps its own
        /// position and size.
        /// </summary>
        public double DesktopLeftMini
        {
            get { return entry.DesktopLeftMini; }
            set { Set(entry.DesktopLeftMini, value, v => entry.DesktopLeftMini = v); }
        }

        public double DesktopTopMini
        {
            get { return entry.DesktopTopMini; }
            set { Set(entry.DesktopTopMini, value, v => entry.DesktopTopMini = v); }
        }

        public double DesktopWidthMini
        {
            get { return entry.DesktopWidthMini; }
            set { Set(entry.DesktopWidthMini, value, v => entry.DesktopWidthMini = v); }
        }

        public double DesktopHeightMini
        {
            get { return entry.DesktopHeightMini; }
            set { Set(entry.DesktopHeightMini, value, v => entry.DesktopHeightMini = v); }
        }

        /// <summary>
        /// Fixed values that seed a new entry, for example a 420 × 640 window at 100,100 or a 260 ×
        /// 420 mini window; changing them does not alter a row that is already saved.
        /// </summary>
        public double DesktopLeftDefault { get { return 100; } }
        public double DesktopTopDefault { get { return 100; } }
        public double DesktopWidthDefault { get { return 420; } }
        public double DesktopHeightDefault { get { return 640; } }
        public double DesktopWidthMiniDefault { get { return 260; } }
        public double DesktopHeightMiniDefault { get { return 420; } }
        /// <summary>
        /// The minimums are never written to the entry; only callers read them.
        /// </summary>
        public double DesktopMinWidthDefault { get { return 320; } }
        public double DesktopMinHeightDefault { get { return 400; } }
        public double DesktopMinWidthMiniDefault { get { return 200; } }
        public double DesktopMinHeightMiniDefault { get { return 280; } }

        /// <summary>
        /// A counter with no event; each change a caller makes, such as ClipsUsed++, is one full
        /// database write.
        /// </summary>
        public int ClipsUsed
        {
            get { return entry.ClipsUsed; }
            set { Set(entry.ClipsUsed, value, v => entry.ClipsUsed = v); }
        }

        public int SecondsSaved
        {
            get { return entry.SecondsSaved; }
            set { Set(entry.SecondsSaved, value, v => entry.SecondsSaved = v); }
        }

        public int LastHighlightReminder
        {
            get { return entry.LastHighlightReminder; }
            set { Set(entry.LastHighlightReminder, value, v => entry.LastHighlightReminder = v); }
        }

        public int LastDialogReminder
        {
            get { return entry.LastDialogReminder; }
            set { Set(entry.LastDialogReminder, value, v => entry.LastDialogReminder = v); }
        }

        public string DropboxToken
        {
            get { return entry.DropboxToken; }
            set { Set(entry.DropboxToken, value, v => entry.DropboxToken = v); }
        }

        public string DropboxSecret
        {
            get { return entry.DropboxSecret; }
            set { Set(entry.DropboxSecret, value, v => entry.DropboxSecret = v); }
        }

        public string FacebookName
        {
            get { return entry.FacebookName; }
            set { Set(entry.FacebookName, value, v => entry.FacebookName = v); }
        }

        /// <summary>
        /// Read-only here; only the three Facebook setters below set these, to the UTC time of the
        /// write.
        /// </summary>
        public DateTime FacebookAccessTokenCheckTime { get { return entry.FacebookAccessTokenCheckTime; } }
        public DateTime FacebookLikeCheckTime { get { return entry.FacebookLikeCheckTime; } }
        public DateTime FacebookShareCheckTime { get { return entry.FacebookShareCheckTime; } }

        public string FacebookAccessToken
        {
            get { return entry.FacebookAccessToken; }
            set
            {
                // There is no equality check, unlike Set: writing the same token again still
                // stamps the check time and saves, and no event is raised.
                entry.FacebookAccessToken = value;
                entry.FacebookAccessTokenCheckTime = DateTime.UtcNow;
                database.Save(entry);
            }
        }

        public bool FacebookLikeCheck
        {
            get { return entry.FacebookLikeCheck; }
            set
            {
                // Same pattern as FacebookAccessToken: the value, then its own check time, then
                // one save of the whole entry.
                entry.FacebookLikeCheck = value;
                entry.FacebookLikeCheckTime = DateTime.UtcNow;
                database.Save(entry);
            }
        }

        public bool FacebookShareCheck
        {
            get { return entry.FacebookShareCheck; }
            set
            {
                entry.FacebookShareCheck = value;
                entry.FacebookShareCheckTime = DateTime.UtcNow;
                database.Save(entry);
            }
        }

        /// <summary>
        /// Only when EqualityComparer&lt;T&gt;.Default finds a difference does it assign through
        /// the lambda, save the whole entry and raise the optional event. Example: StayOnTop going
        /// false → true assigns, saves and raises StayOnTopChanged with Value true; true → true
        /// returns at once.
        /// </summary>
        private void Set<T>(T current, T value, Action<T> assign, EventHandler<ValueChangedEventArgs<T>> changed = null)
        {
            if (EqualityComparer<T>.Default.Equals(current, value)) return;

            assign(value);
            // The save comes before the event, so a handler that reads the settings or the
            // database sees the new value; if Save throws, the entry in memory has already changed
            // but no event is raised.
            database.Save(entry);
            // Raised synchronously on the setter's thread; an exception from a handler reaches the
            // setter's caller after the value has been saved.
            changed?.Invoke(this, new ValueChangedEventArgs<T>(value));
        }
    }
}
