/*
 * Pairs a package's logical name with the selector usages configured for that package.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Torderel.Pws.Lug.Bazi.Config
{
    public class ExportPackageConfiguration
    {
        #region Publics
        #region //Properties
        /// <summary>
        /// Stored exactly as given, including null.
        /// </summary>
        public string LogicalName { get; }
        /// <summary>
        /// Never null: a null argument becomes an empty list, and otherwise the given list instance
        /// is kept.
        /// </summary>
        public IList<ExportSelectorUsage> Selectors { get; }
        #endregion //Properties

        #region //Publics
        /// <summary>
        /// Note the argument order: the selectors come first, then the logical name.
        /// </summary>
        public ExportPackageConfiguration(IList<ExportSelectorUsage> selectors, string logicalName)
        #region //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String)
        #region //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String).Preconditions
        #endregion //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String).Preconditions
        #region //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String).Body
        {
            Selectors = selectors ?? new List<ExportSelectorUsage>();
            LogicalName = logicalName;
        }
        #endregion //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String).Body
        #region //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String).Postconditions
        #endregion //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String).Postconditions
        #endregion //Publics.ExportPackageConfiguration(IList<ExportSelectorUsage>, String)
        #endregion //Publics
        #endregion
    }
}
