namespace DorsaTia.Logic.MVC
{
    /// <summary>
    /// Texts of the model's status clips and events.
    /// </summary>
    internal static class ModelTexts
    {
        /// <summary>
        /// Each method returns the same fixed English text on every call.
        /// </summary>
        public static string autoMonitorTask_Desc()
        {
            return "Clipboard read on request";
        }

        public static string general_StatusHistory_LimitReached()
        {
            return "Image limit reached";
        }

        /// <summary>
        /// Follows the limit text above with the way to keep new images again.
        /// </summary>
        public static string general_StatusHistory_Reset()
        {
            return "Delete images from the history to keep new ones.";
        }

        public static string engine_AppEvent_SendToPaste()
        {
            return "Send to paste";
        }
    }
}
