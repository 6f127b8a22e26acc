/*
 * Compares package descriptions by logical name alone, as an IEqualityComparer for collections and
 * LINQ operators that accept one.
 */
using System;
using System.Collections.Generic;

using Torderel.Framework.Diagnostics;
using Torderel.Framework.Diagnostics.RealTimeTracing;

namespace Torderel.Pws.Lug.Bazi.Contracts
{
    internal class PackageDescriptionComparer : IEqualityComparer<PackageDescription>
    {
        #region Publics
        #region IEqualityComparer<PackageDescription> Interface Implementation
        /// <summary>
        /// Null handling comes first, so the name comparison below never receives a null
        /// description.
        /// </summary>
        public bool Equals(PackageDescription x, PackageDescription y)
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription)
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription).Preconditions
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription).Preconditions
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription).Body
        {
            // ReSharper disable once CompareNonConstrainedGenericWithNull
             if (x == y) return true;
             // Exactly one null means not equal; two nulls were already reported as equal above
             // because x == y holds for them.
             if ((x == null && y != null) || (x != null && y == null)) return false;

             // Ordinal, case-sensitive comparison: "Base" and "base" are different packages, while
             // two descriptions whose LogicalName is null count as equal.
             return string.CompareOrdinal(x.LogicalName, y.LogicalName) == 0;
        }
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription).Body
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription).Postconditions
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription).Postconditions
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.Equals(PackageDescription, PackageDescription)

        /// <summary>
        /// Every description gets the same hash, which stays consistent with Equals whatever the
        /// names are. Hashed collections therefore place all descriptions in one bucket and tell
        /// them apart with Equals alone.
        /// </summary>
        public int GetHashCode(PackageDescription obj)
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription)
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription).Preconditions
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription).Preconditions
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription).Body
        {
            return 0;
        }
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription).Body
        #region //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription).Postconditions
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription).Postconditions
        #endregion //Publics.IEqualityComparer<PackageDescription> Interface Implementation.Publics.GetHashCode(PackageDescription)
        #endregion //IEqualityComparer<PackageDescription> Interface Implementation
        #endregion //Publics
    }
}
