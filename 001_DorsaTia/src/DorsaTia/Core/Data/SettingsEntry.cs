/*
 * All user settings as one SQLite row: window behaviour flags, hotkey and time server, window
 * bounds for both layouts, usage counters, and Dropbox and Facebook credentials with their check
 * flags and times.
 */
using System;
using SQLite;

namespace DorsaTia.Core.Data
{
    /// <summary>
    /// The settings as the one row of their table.
    /// </summary>
    public class SettingsEntry
    {
        /// <summary>
        /// No AutoIncrement, so the caller sets the Id; a new entry has Id 0 until it is set.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public bool StayOnTop { get; set; }
        public bool HideFromTaskbar { get; set; }
        public bool HideWhenInactive { get; set; }
        public bool StartMinimized { get; set; }
        public bool EnableTripleCtrl { get; set; }
        public bool EnableCtrlCHoldDown { get; set; }
        public bool ShowTooltips { get; set; }
        public bool ShowSplash { get; set; }
        public bool ExpandOnMouseHover { get; set; }
        public bool PopupOnMouseHover { get; set; }
        /// <summary>
        /// Stored as the DesktopUi enum, which has only Default and Mini.
        /// </summary>
        public DesktopUi DesktopUi { get; set; }
        public string CustomGlobalHotkey { get; set; }
        public string TimeServer { get; set; }

        /// <summary>
        /// Two sets of window bounds as doubles: the plain names, and those ending in Mini, one set
        /// for each DesktopUi value.
        /// </summary>
        public double DesktopLeft { get; set; }
        public double DesktopTop { get; set; }
        public double DesktopWidth { get; set; }
        public double DesktopHeight { get; set; }
        public double DesktopLeftMini { get; set; }
        public double DesktopTopMini { get; set; }
        public double DesktopWidthMini { get; set; }
        public double DesktopHeightMini { get; set; }

        /// <summary>
        /// Plain integer counters and reminder markers with no checks on their range here.
        /// </summary>
        public int ClipsUsed { get; set; }
        public int SecondsSaved { get; set; }
        public int LastHighlightReminder { get; set; }
        public int LastDialogReminder { get; set; }

        /// <summary>
        /// Same names as the ISettingsService properties DropboxServiceBase reads, where an empty
        /// value in either means no link.
        /// </summary>
        public string DropboxToken { get; set; }
        public string DropboxSecret { get; set; }

        /// <summary>
        /// FacebookServiceBase.RevokeAuth empties the same-named settings token and name and clears
        /// both check flags, but leaves the check times.
        /// </summary>
        public string FacebookAccessToken { get; set; }
        public string FacebookName { get; set; }
        public DateTime FacebookAccessTokenCheckTime { get; set; }
        public bool FacebookLikeCheck { get; set; }
        public DateTime FacebookLikeCheckTime { get; set; }
        public bool FacebookShareCheck { get; set; }
        public DateTime FacebookShareCheckTime { get; set; }
    }
}
