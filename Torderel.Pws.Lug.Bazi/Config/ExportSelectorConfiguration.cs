/*
 * Holds a selector's name and type key, as read from the name and type attributes; neither value
 * is checked, so both can be null.
 */
using System.Diagnostics.CodeAnalysis;

namespace Torderel.Pws.Lug.Bazi.Config
{
    public class ExportSelectorConfiguration
    {
        /// <summary>
        /// This is the key that package references and the default selector look up in the loader's
        /// map.
        /// </summary>
        public string Name { get; }
        public string TypeKey { get; }


        public ExportSelectorConfiguration(string name, string typeKey)
        #region //Publics.ExportSelectorConfiguration(String, String)
        #region //Publics.ExportSelectorConfiguration(String, String).Preconditions
        #endregion //Publics.ExportSelectorConfiguration(String, String).Preconditions
        #region //Publics.ExportSelectorConfiguration(String, String).Body
        {
            Name = name;
            TypeKey = typeKey;
        }
        #endregion //Publics.ExportSelectorConfiguration(String, String).Body
        #region //Publics.ExportSelectorConfiguration(String, String).Postconditions
        #endregion //Publics.ExportSelectorConfiguration(String, String).Postconditions
        #endregion //Publics.ExportSelectorConfiguration(String, String)
    }
}
