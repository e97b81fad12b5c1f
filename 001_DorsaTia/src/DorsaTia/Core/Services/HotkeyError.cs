/*
 * Hotkey error kinds; HotkeyServiceBase reports a value to analytics by its name.
 */
namespace DorsaTia.Core.Services
{
    public enum HotkeyError
    {
        None,
        AlreadyRegistered,
        RegistrationFailed,
        UnregistrationFailed,
        InvalidName
    }
}
