/*
 * Links one configured selector to the entity type it is used for within a package.
 */
using System.Diagnostics.CodeAnalysis;

namespace Torderel.Pws.Lug.Bazi.Config
{
    public class ExportSelectorUsage
    {
        /// <summary>
        /// Null for the default selector and for package references that have no entityType
        /// attribute.
        /// </summary>
        public string EntityType { get; }
        /// <summary>
        /// The same instance that is held in the loader's selector list and name map, not a copy.
        /// </summary>
        public ExportSelectorConfiguration Selector { get; }

        public ExportSelectorUsage(string entityType, ExportSelectorConfiguration selector)
        #region //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration)
        #region //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration).Preconditions
        #endregion //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration).Preconditions
        #region //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration).Body
        {
            EntityType = entityType;
            Selector = selector;
        }
        #endregion //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration).Body
        #region //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration).Postconditions
        #endregion //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration).Postconditions
        #endregion //Publics.ExportSelectorUsage(String, ExportSelectorConfiguration)
    }
}
