/*
 * Declares the typed settings contract: client id, window flags and bounds, view options, keyboard
 * gesture switches and scene rotation, with Save to persist them.
 */
namespace DorsaTia.AppBase
{
    public interface IDorsaTiaSettings
    {
        string AnonymousClientId { get; set; }
        bool StayOnTop { get; set; }
        bool WindowMode { get; set; }
        bool MiniView { get; set; }
        bool ShortcutsHelpExpanded { get; set; }
        bool HistoryRecording { get; set; }
        bool ClipboardAutoMonitoring { get; set; }
        bool ShowIntro { get; set; }
        bool ShowToolTips { get; set; }
        bool ShowSnapLimitationWarning { get; set; }
        double View3DSceneRotation { get; set; }
        /// <summary>
        /// One switch for each keyboard gesture: double Alt, double Ctrl, double Shift and a long
        /// Ctrl+C.
        /// </summary>
        bool EnableDoubleAlt { get; set; }
        bool EnableDoubleCtrl { get; set; }
        bool EnableDoubleShift { get; set; }
        bool EnableCtrlCLong { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        string DimensionMode { get; set; }

        void Save();
    }
}
