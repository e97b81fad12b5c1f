/*
 * Turns launch at login on and off through the current user's registry. The Run key holds a value
 * named "DorsaTia" with the entry assembly's path, and a separate "Disabled" flag under the HKCU
 * subkey "DorsaTia" records the choice as "true" or "false". IsEnabled reads the Run value on
 * every get and rewrites both entries on every set. Registry errors never escape: reads fall back
 * to disabled, and writes are dropped.
 */
using DorsaTia.Core.Services;
using Microsoft.Win32;
using System;
using System.Reflection;

namespace DorsaTia.Windows.Desktop.Services
{
    public class AutoStartDesktopService : IAutoStartService
    {
        private const string AutoStartRegistryLocation = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string Disabled = "Disabled";

        public AutoStartDesktopService()
        {
            // A missing flag reads as false, so autostart is enabled on first run; only an
            // explicit "true" or a read error leaves it disabled. This assignment also rewrites
            // both registry entries for the current path.
            bool disabled;
            try
            {
                disabled = ReadStringAsBoolValue("DorsaTia", Disabled);
            }
            catch (Exception)
            {
                disabled = true;
            }

            this.IsEnabled = !disabled;
        }

        public bool IsEnabled
        {
            // Enabled only when the Run value exactly matches the current executable path, so a
            // moved executable reads as disabled.
            get { return IsAutoStartEnabled(); }
            set { EnableAutoStart(value); }
        }

        private void EnableAutoStart(bool enable)
        {
            try
            {
                if (enable)
                {
                    // The Run entry and the flag are written together so the constructor restores
                    // the same state next time.
                    var executablePath = Assembly.GetEntryAssembly().Location;
                    WriteStringValue(AutoStartRegistryLocation, "DorsaTia", executablePath);
                    WriteBoolAsStringValue("DorsaTia", Disabled, false);
                }
                else
                {
                    DeleteStringValue(AutoStartRegistryLocation, "DorsaTia");
                    WriteBoolAsStringValue("DorsaTia", Disabled, true);
                }
            }
            catch (Exception)
            {
            }
        }

        private static bool IsAutoStartEnabled()
        {
            try
            {
                var executablePath = ReadStringValue(AutoStartRegistryLocation, "DorsaTia");
                if (string.IsNullOrEmpty(executablePath))
                {
                    return false;
                }

                return executablePath == Assembly.GetEntryAssembly().Location;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static bool ReadStringAsBoolValue(string registryKey, string registryValue)
        {
            var value = ReadStringValue(registryKey, registryValue);
            // Only a case-insensitive "true" gives true; a missing key, missing value or any other
            // text gives false.
            return "true".Equals(value, StringComparison.InvariantCultureIgnoreCase);
        }

        private static void WriteBoolAsStringValue(string registryKey, string registryValue, bool value)
        {
            WriteStringValue(registryKey, registryValue, value ? "true" : "false");
        }

        private static string ReadStringValue(string registryKey, string registryValue)
        {
            // Opened read-only; a missing key gives null instead of throwing.
            using var key = Registry.CurrentUser.OpenSubKey(registryKey);
            if (key == null)
            {
                return null;
            }

            return key.GetValue(registryValue) as string;
        }

        private static void WriteStringValue(string registryKey, string registryValue, string value)
        {
            var currentValue = ReadStringValue(registryKey, registryValue);
            // Equals on the new value handles a null current value by returning false, so a
            // missing entry is always written.
            if (value.Equals(currentValue))
            {// value is already set to required value
                return;
            }

            using var key = CreateSubKey(registryKey);
            if (key == null)
            {
                return;
            }

            key.SetValue(registryValue, value); // overwrite value if already set
        }

        private static void DeleteStringValue(string registryKey, string registryValue)
        {
            // Creates the key if it does not exist, so deleting from a missing key leaves an empty
            // one behind.
            using var key = CreateSubKey(registryKey);
            if (key == null)
            {
                return;
            }

            // Missing or empty values are left alone, so DeleteValue is never called on an absent
            // name.
            var valueAlreadyRemoved = string.IsNullOrEmpty(ReadStringValue(registryKey, registryValue));
            if (valueAlreadyRemoved)
            {
                return;
            }

            key.DeleteValue(registryValue);
        }

        private static RegistryKey CreateSubKey(string registryKey)
        {
            RegistryKey key = null;
            try
            {
                // Any exception is swallowed and null returned; callers treat null as "nothing to
                // do".
                key = Registry.CurrentUser.CreateSubKey(registryKey);
            }
            catch (Exception)
            {
            }
            return key;
        }
    }
}
