/*
 * Stand-in for the access-rights service: grants the components that the settings file
 * AllowedComponents.txt in the application folder lists, one application short code a line (blank
 * lines and lines starting with '#' are skipped), and refuses every other component, and all of
 * them when the file is absent.
 */
using System;
using System.IO;
using System.Linq;

namespace Torderel.Pws.Basis.IamHelper
{
    public sealed class SettingsPermissionService : IPermissionService
    {
        public const string SettingsFileName = "AllowedComponents.txt";

        public bool IsComponentAllowed(Component component)
        {
            var name = component?.ApplicationShortCode?.Trim();
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SettingsFileName);
            if (string.IsNullOrEmpty(name) || !File.Exists(path))
            {
                return false;
            }

            return File.ReadLines(path)
                .Select(line => line.Trim())
                .Any(line => !line.StartsWith("#", StringComparison.Ordinal) && line == name);
        }
    }
}
