using System;
using Microsoft.Win32;

namespace Utilities
{
    public static class SoftwareVersionHelper
    {
        /// <summary>
        /// ClickOnce records each install of the current user as a subkey here, with the
        /// application's name as DisplayName and its version as DisplayVersion.
        /// </summary>
        private const string UninstallKey = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// Null for null or text that is no version.
        /// </summary>
        public static Version ParseVersion(string version)
        {
            return Version.TryParse(version, out var result) ? result : null;
        }

        /// <summary>
        /// The DisplayVersion of the install whose DisplayName is appName, or null when there is none.
        /// </summary>
        public static string GetClickOnceVersionFromRegistry(string appName)
        {
            using (var uninstall = Registry.CurrentUser.OpenSubKey(UninstallKey))
            {
                if (uninstall == null)
                    return null;

                foreach (var name in uninstall.GetSubKeyNames())
                {
                    using (var app = uninstall.OpenSubKey(name))
                    {
                        if (app != null && appName.Equals(app.GetValue("DisplayName") as string, StringComparison.OrdinalIgnoreCase))
                            return app.GetValue("DisplayVersion") as string;
                    }
                }
            }

            return null;
        }
    }
}
