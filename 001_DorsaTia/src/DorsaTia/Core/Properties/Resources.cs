/*
 * Compile-time string constants for the desktop app's dialogs, analytics names, help addresses and
 * licence prompts, grouped by the dialog or feature their prefix names.
 */
namespace DorsaTia.Core.Properties
{
    /// <summary>
    /// The Core string resources the desktop app reads. Messages with {0} take the support site.
    /// </summary>
    public static class Resources
    {
        public const string AlreadyOpened_Title = "DorsaTia";
        /// <summary>
        /// Text for when another copy of the program is already running, paired with the title
        /// above.
        /// </summary>
        public const string AlreadyOpened_Message = "DorsaTia is already running. Look for its icon in the notification area.";

        /// <summary>
        /// Analytics category and action names, in the category-then-action shape
        /// AnalyticsService.ReportAppEvent takes.
        /// </summary>
        public const string AnalyticsCategory_AppStateChange = "AppStateChange";
        public const string AnalyticsAction_AppOpen = "AppOpen";
        public const string AnalyticsAction_AppActivated = "AppActivated";
        public const string AnalyticsCategory_AppErrorState = "AppErrorState";

        public const string MiscTools_SourceCodeUrl = "http://clipboard-manager.example/source";
        public const string MiscTools_ContactUsUrl = "http://clipboard-manager.example/contact";

        public const string CrashDialog_Title = "DorsaTia has to close";
        /// <summary>
        /// Formatted with one argument for {0}; for example, support site S gives a message ending
        /// "please tell us at S.".
        /// </summary>
        public const string CrashDialog_Message = "An unexpected error occurred and DorsaTia has to close. If it happens again, please tell us at {0}.";
        /// <summary>
        /// Has the same single placeholder; its topic matches the missing-permissions help page
        /// below.
        /// </summary>
        public const string CrashDialog_LastMessage_MissingPermissions = "DorsaTia could not create its database. Check the permissions of your application data folder. Help: {0}";
        /// <summary>
        /// Database failure text; its {0} takes the help address like the other crash texts.
        /// </summary>
        public const string CrashDialog_LastMessage_DatabaseException = "The DorsaTia database is damaged or used by another program. Close other copies of DorsaTia or restart the computer. Help: {0}";

        public const string OutOfMemoryDialog_Title = "Not enough memory";
        /// <summary>
        /// One {0} placeholder, formatted like the crash texts.
        /// </summary>
        public const string OutOfMemoryDialog_Message = "DorsaTia ran out of memory and has to close. Close some programs and start it again. Help: {0}";

        public const string ClockManipulationDialog_Title = "Wrong system time";
        /// <summary>
        /// One {0} placeholder, formatted like the crash texts.
        /// </summary>
        public const string ClockManipulationDialog_Message = "The system clock has been set back. Correct the date and time and start DorsaTia again. Help: {0}";

        public const string DorsaTia_Wmi_Message_Title = "Damaged WMI";
        /// <summary>
        /// Unlike the crash texts, the WMI and installer messages have no placeholder, so
        /// formatting them needs no argument.
        /// </summary>
        public const string DorsaTia_Wmi_Message = "Windows Management Instrumentation on this computer is damaged, so DorsaTia cannot start.";
        public const string DorsaTia_Installer_Message_Title = "Damaged Windows Installer";
        public const string DorsaTia_Installer_Message = "Windows Installer on this computer is damaged, so DorsaTia cannot start.";

        /// <summary>
        /// Help addresses named after four of the CrashReason members; DiskIsFull,
        /// OutOfMemoryException, ClockManipulation and Unknown have none here.
        /// </summary>
        public const string Browsing_CrashReport_MissingPermissions = "http://clipboard-manager.example/support/missing-permissions";
        public const string Browsing_CrashReport_DatabaseProblem = "http://clipboard-manager.example/support/database-problem";
        public const string Browsing_CrashReport_DamagedWmi = "http://clipboard-manager.example/support/damaged-wmi";
        public const string Browsing_CrashReport_DamagedWindowsInstaller = "http://clipboard-manager.example/support/damaged-windows-installer";

        public const string OutOfStorage_Title = "Disk is full";
        /// <summary>
        /// No placeholder: the disk-full message names no help page.
        /// </summary>
        public const string OutOfStorage_Message = "DorsaTia needs some free space on your disk. Delete some files and start it again.";

        public const string License_WindowTitle = "DorsaTia license";
        public const string EnterLicense_WindowTitle = "Enter your license key";
        public const string EnterLicense_WrongKeyFormat = "This is not a license key. Enter it in the form shown.";

        /// <summary>
        /// Link description that contains the program name, the text PostContainsDorsaTia looks for
        /// in posts.
        /// </summary>
        public const string FacebookShare_LinkDescription = "DorsaTia keeps what you copy, ready to paste again.";
    }
}
