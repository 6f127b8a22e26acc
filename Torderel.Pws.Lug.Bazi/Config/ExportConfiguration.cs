/*
 * Bundles the parsed export settings: all selectors, the package entries and the default selector
 * usage.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Torderel.Pws.Lug.Bazi.Config
{
    public class ExportConfiguration
    {
        /// <summary>
        /// Never null, because null arguments become empty lists. Lists that are passed in are
        /// stored as the same instances, so later changes made by the caller show through here.
        /// </summary>
        public IList<ExportSelectorConfiguration> Selectors { get; }
        public IList<ExportPackageConfiguration> Packages { get; }
        /// <summary>
        /// Can be null, since the constructor does not check it, although ConfigurationLoader
        /// always supplies a value.
        /// </summary>
        public ExportSelectorUsage DefaultSelector { get; }

        public ExportConfiguration(IList<ExportSelectorConfiguration> selectors, IList<ExportPackageConfiguration> packages, ExportSelectorUsage defaultSelector)
        #region //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage)
        #region //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage).Preconditions
        #endregion //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage).Preconditions
        #region //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage).Body
        {
            Selectors = selectors ?? new List<ExportSelectorConfiguration>();
            Packages = packages ?? new List<ExportPackageConfiguration>();
            DefaultSelector = defaultSelector;
        }
        #endregion //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage).Body
        #region //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage).Postconditions
        #endregion //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage).Postconditions
        #endregion //Publics.ExportConfiguration(IList<ExportSelectorConfiguration>, IList<ExportPackageConfiguration>, ExportSelectorUsage)
    }
}
