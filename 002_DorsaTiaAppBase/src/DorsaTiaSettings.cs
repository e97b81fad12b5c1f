/*
 * Declares an abstract store of single settings looked up by name, with boolean and string
 * accessors, plus a handler delegate for boolean changes.
 */
namespace DorsaTia.AppBase
{
    public delegate void DorsaTiaBoolSettingsChangedEventHandler(object sender, BoolValueChangedEventArgs e);

    /// <summary>
    /// Named access to single settings.
    /// </summary>
    public abstract class DorsaTiaSettings
    {
        /// <summary>
        /// How an unknown name is handled is left to each subclass.
        /// </summary>
        public abstract bool GetBoolean(string settingName);

        public abstract void SetBoolean(string settingName, bool settingValue);

        public abstract string GetString(string settingName);

        public abstract void SetString(string settingName, string settingValue);
    }
}
