/*
 * Small helpers of the module: dotted version comparison for package metadata, invariant
 * formatting of interpolated strings, and the lookup of a package's entity by its type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Pws.Lug.Bazi.Data;

namespace Torderel.Pws.Lug.Bazi
{
    internal static class Extensions
    {
        /// <summary>
        /// Compares numerically part by part, so "10.0" is greater than "9.0" and "3" equals "3.0".
        /// A null or empty version counts as the lowest one; a part that is not a number makes the
        /// versions incomparable, which gives false.
        /// </summary>
        public static bool IsVersionGreaterThanOrEquals(string version, string otherVersion)
        {
            var parts = ParseVersion(version);
            var otherParts = ParseVersion(otherVersion);
            if (parts == null || otherParts == null)
            {
                return false;
            }

            for (var i = 0; i < Math.Max(parts.Length, otherParts.Length); i++)
            {
                var part = i < parts.Length ? parts[i] : 0;
                var otherPart = i < otherParts.Length ? otherParts[i] : 0;
                if (part != otherPart)
                {
                    return part > otherPart;
                }
            }

            return true;
        }

        public static string AsCultureInvariant(FormattableString formattable)
        {
            return FormattableString.Invariant(formattable);
        }

        /// <summary>
        /// The entity whose type equals the given one (ordinal), or null.
        /// </summary>
        public static DatabaseEntityDescription FindByEntityType(this IEnumerable<DatabaseEntityDescription> entities, string entityType)
        {
            return entities.FirstOrDefault(e => e != null && string.Equals(e.EntityType, entityType, StringComparison.Ordinal));
        }

        private static int[] ParseVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
            {
                return new int[0];
            }

            var parts = version.Split('.');
            var numbers = new int[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                if (!int.TryParse(parts[i], System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out numbers[i]))
                {
                    return null;
                }
            }

            return numbers;
        }
    }
}
