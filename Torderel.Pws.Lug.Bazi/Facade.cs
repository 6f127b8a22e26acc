/*
 * The Bazi module's entry points for the data-migration host: its component id and program number
 * with the combinations it accepts, loading the configuration into a work item, streaming packages
 * between two databases, preparing a work item for an import, and choosing the export selector that
 * the configuration names for an entity of a package.
 */
using System;
using System.Linq;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Lug.Bazi.Config;
using Torderel.Pws.Lug.Bazi.Data;
using Torderel.Pws.Lug.Bazi.Dmt;
using Torderel.Pws.Lug.Bazi.Dmt.Selectors;

namespace Torderel.Pws.Lug.Bazi
{
    internal static class Facade
    {
        private const string ComponentId = "Lug";

        private const string ProgramNumber = "1";

        // Zulässige Kombinationen aus compId und prgNumber
        private static readonly Tuple<string, string>[] CompatibleCombinations =
        {
            Tuple.Create(ComponentId, ProgramNumber),
        };

        public static string GetComponentId()
        {
            return ComponentId;
        }

        public static string GetProgramNumber()
        {
            return ProgramNumber;
        }

        public static bool IsCompatibleWith(string compId, string programNumber)
        {
            return CompatibleCombinations.Any(c => string.Equals(c.Item1, compId, StringComparison.OrdinalIgnoreCase) && string.Equals(c.Item2, programNumber, StringComparison.Ordinal));
        }

        /// <summary>
        /// Reads the runtime and the export configuration from the settings file and registers
        /// them with the work item, whose work items then find them.
        /// </summary>
        public static DbmConfigurationService Configure(WorkItem workItem, string configurationFilePath)
        {
            Guard.ArgumentNotNull(workItem, nameof(workItem));
            var service = new DbmConfigurationService(
                ConfigurationLoader.LoadRuntimeConfiguration(configurationFilePath),
                ConfigurationLoader.LoadExportConfiguration(configurationFilePath));
            workItem.Services.Add(service);
            return service;
        }

        public static void Stream(WorkItem workItem, StreamDatabaseParameters parameters)
        {
            Guard.ArgumentNotNull(workItem, nameof(workItem));
            using (var streamWorkItem = workItem.Items.AddNew<StreamDatabaseWorkItem>())
            {
                streamWorkItem.Execute(parameters);
            }
        }

        /// <summary>
        /// Puts the parameters and the progress where the ImportBusinessProvider that the work
        /// item's ImportDataService creates looks for them.
        /// </summary>
        public static void PrepareImport(WorkItem workItem, ImportParameters parameters)
        {
            Guard.ArgumentNotNull(workItem, nameof(workItem));
            Guard.ArgumentNotNull(parameters, nameof(parameters));
            workItem.State[ImportBusinessProvider.ParametersStateKey] = parameters;
            workItem.State[ProgressProxy.StateKey] = new ProgressProxy(parameters.ProgressBarUpdater);
        }

        /// <summary>
        /// The selector of the package's usage for the entity type, else of its usage without an
        /// entity type, else the default selector; its type key names its class.
        /// </summary>
        public static ClientOnlySelector GetExportSelector(WorkItem workItem, string logicalPackageName, string entityType)
        {
            Guard.ArgumentNotNull(workItem, nameof(workItem));
            var configuration = workItem.Services.Get<DbmConfigurationService>()?.ExportConfiguration;
            if (configuration == null)
            {
                throw new InvalidOperationException("The export configuration is not loaded.");
            }

            var usages = configuration.Packages.Where(p => string.Equals(p.LogicalName, logicalPackageName, StringComparison.Ordinal)).SelectMany(p => p.Selectors).ToList();
            var usage = usages.FirstOrDefault(u => string.Equals(u.EntityType, entityType, StringComparison.Ordinal))
                ?? usages.FirstOrDefault(u => u.EntityType == null)
                ?? configuration.DefaultSelector;

            var typeKey = usage.Selector.TypeKey;
            var selectorType = typeof(ClientOnlySelector).Assembly.GetTypes().FirstOrDefault(t => typeof(ClientOnlySelector).IsAssignableFrom(t) && t.Name == typeKey);
            if (selectorType == null)
            {
                throw new InvalidOperationException(Extensions.AsCultureInvariant($"The export selector \"{usage.Selector.Name}\" names the unknown selector type \"{typeKey}\"."));
            }

            return (ClientOnlySelector)Activator.CreateInstance(selectorType);
        }
    }
}
