/*
 * Holds the runtime and export configurations together. The export configuration is required,
 * while a missing runtime configuration is replaced by one with default bulk settings.
 * StreamDatabaseWorkItem reads RuntimeConfiguration from this service through its service lookup.
 */
using System.Diagnostics.CodeAnalysis;
using System.Security;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.ObjectBuilder;

namespace Torderel.Pws.Lug.Bazi.Config
{
    internal class DbmConfigurationService
    {
        #region //Publics
        public RuntimeConfiguration RuntimeConfiguration { get; }
        public ExportConfiguration ExportConfiguration { get; }

        /// <summary>
        /// A null exportConfiguration throws at the guard before either property is set.
        /// </summary>
        public DbmConfigurationService(RuntimeConfiguration runtimeConfiguration, ExportConfiguration exportConfiguration)
        #region //Publics.RuntimeConfigurationService(RuntimeConfiguration)
        #region //Publics.RuntimeConfigurationService(RuntimeConfiguration).Preconditions
        #endregion //Publics.RuntimeConfigurationService(RuntimeConfiguration).Preconditions
        #region //Publics.RuntimeConfigurationService(RuntimeConfiguration).Body
        {
            Guard.ArgumentNotNull(exportConfiguration, nameof(exportConfiguration));

            // Never null after construction, so readers only need to null-check the service
            // itself.
            this.RuntimeConfiguration = runtimeConfiguration ?? CreateDefaultRuntimeConfiguration();
            this.ExportConfiguration = exportConfiguration;
        }
        #endregion //Publics.RuntimeConfigurationService(RuntimeConfiguration).Body
        #region //Publics.RuntimeConfigurationService(RuntimeConfiguration).Postconditions
        #endregion //Publics.RuntimeConfigurationService(RuntimeConfiguration).Postconditions
        #endregion //Publics.RuntimeConfigurationService(RuntimeConfiguration)
        #endregion //Publics

        #region //Privates
        #region //Factory Methods
        private static RuntimeConfiguration CreateDefaultRuntimeConfiguration()
        #region //Privates.Factory Methods.CreateDefaultRuntimeConfiguration()
        #region //Privates.Factory Methods.CreateDefaultRuntimeConfiguration().Preconditions
        #endregion //Privates.Factory Methods.CreateDefaultRuntimeConfiguration().Preconditions
        #region //Privates.Factory Methods.CreateDefaultRuntimeConfiguration().Body
        {
            // Passing null makes RuntimeConfiguration build its own defaults of 100 rows and 3600
            // seconds.
            var result = new RuntimeConfiguration(null);
            return result;
        }
        #endregion //Privates.Factory Methods.CreateDefaultRuntimeConfiguration().Body
        #region //Privates.Factory Methods.CreateDefaultRuntimeConfiguration().Postconditions
        #endregion //Privates.Factory Methods.CreateDefaultRuntimeConfiguration().Postconditions
        #endregion //Privates.Factory Methods.CreateDefaultRuntimeConfiguration()
        #endregion //Factory Methods
        #endregion //Privates
    }
}
