/*
 * Reads two settings objects from one XML file. LoadRuntimeConfiguration follows
 * dbm/config/runtime/defaults/bulk to get the bulk-copy batch size and timeout, and
 * LoadExportConfiguration follows dbm/config/export to get the selectors, a default selector and
 * the selector references of each package. Every element name is placed in one fixed XML namespace
 * through ToXName, while attributes are read without a namespace. Export selectors are read first
 * into a name map, and both the default selector and each package reference are resolved against
 * it, so unknown names throw InvalidOperationException. Each Load method opens the file on its
 * own, and missing runtime values fall back to defaults instead of failing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.Diagnostics.RealTimeTracing;
using static System.FormattableString;

// ReSharper disable once CheckNamespace
namespace Torderel.Pws.Lug.Bazi.Config
{
    // HACK - was too lazy to implement proper XSD serialization, hence 2 different readings with XDocuments
    internal static class ConfigurationLoader
    {
        /// <summary>
        /// Any missing element along the path turns the chain into null, which yields the defaults
        /// of 100 rows and 3600 seconds. A missing or malformed file still throws from
        /// XDocument.Load.
        /// </summary>
        public static RuntimeConfiguration LoadRuntimeConfiguration(string configurationFilePath)
        #region //Publics.LoadRuntimeConfiguration(String)
        #region //Publics.LoadRuntimeConfiguration(String).Preconditions
        #endregion //Publics.LoadRuntimeConfiguration(String).Preconditions
        #region //Publics.LoadRuntimeConfiguration(String).Body
        {
            using (Tracer.TraceMethod())
            {
                var xDocument = XDocument.Load(configurationFilePath);
                // Only the child elements are matched by name; the root element can have any name.
                var dbmElement = xDocument.Root?.Element("dbm".ToXName());
                var configElement = dbmElement?.Element("config".ToXName());
                var runtimeElement = configElement?.Element("runtime".ToXName());
                var runtimeDefaultsElement = runtimeElement?.Element("defaults".ToXName());
                var bulkElement = runtimeDefaultsElement?.Element("bulk".ToXName());

                // Always returns a configuration object, even when the bulk element is null.
                var runtimeBulkConfiguration = ReadAsRuntimeBulkConfiguration(bulkElement);

                // assigning default runtime configuration
                var result = new RuntimeConfiguration(runtimeBulkConfiguration);

                return result;
            }
        }
        #endregion //Publics.LoadRuntimeConfiguration(String).Body
        #region //Publics.LoadRuntimeConfiguration(String).Postconditions
        #endregion //Publics.LoadRuntimeConfiguration(String).Postconditions
        #endregion //Publics.LoadRuntimeConfiguration(String)

        /// <summary>
        /// The order matters: the selector map must exist before the default selector and the
        /// package references are resolved against it.
        /// </summary>
        public static ExportConfiguration LoadExportConfiguration(string configurationFilePath)
        #region //Publics.LoadExportConfiguration(String)
        #region //Publics.LoadExportConfiguration(String).Preconditions
        #endregion //Publics.LoadExportConfiguration(String).Preconditions
        #region //Publics.LoadExportConfiguration(String).Body
        {
            using (Tracer.TraceMethod())
            {
                var xDocument = XDocument.Load(configurationFilePath);
                var dbmElement = xDocument.Root?.Element("dbm".ToXName());
                var configElement = dbmElement?.Element("config".ToXName());
                var exportConfigElement = configElement?.Element("export".ToXName());

                // fetching selectors
                List<ExportSelectorConfiguration> exportSelectors;
                Dictionary<string, ExportSelectorConfiguration> exportSelectorsMap;
                // Both outputs are always assigned, as empty collections when no selectors are
                // configured.
                ReadExportSelectors(configurationFilePath, exportConfigElement, out exportSelectors, out exportSelectorsMap);
                
                // fetching default selector key and find it, validate it
                var defaultExportSelector = ReadDefaultExportSelector(configurationFilePath, exportConfigElement, exportSelectorsMap);
                
                // fetching packages with a selector key and find it and validate it
                var exportPackages = new List<ExportPackageConfiguration>();
                // ReadExportPackages is a lazy iterator. Copying it into a list here forces every
                // package and every selector reference to be read and checked now, so a bad
                // reference throws from this method.
                foreach (var exportPackage in ReadExportPackages(exportSelectorsMap, exportConfigElement))
                {
                    exportPackages.Add(exportPackage);
                }

                // assembling export configuration
                var result = new ExportConfiguration(exportSelectors, exportPackages, defaultExportSelector);

                return result;
            }
        }
        #endregion //Publics.LoadExportConfiguration(String).Body
        #region //Publics.LoadExportConfiguration(String).Postconditions
        #endregion //Publics.LoadExportConfiguration(String).Postconditions
        #endregion //Publics.LoadExportConfiguration(String)

        /// <summary>
        /// Yields nothing when the export element or its packages element is absent, and otherwise
        /// one configuration per package element, in file order.
        /// </summary>
        private static IEnumerable<ExportPackageConfiguration> ReadExportPackages(Dictionary<string, ExportSelectorConfiguration> exportSelectorsMap, XElement exportConfigElement)
        #region //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement)
        #region //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement).Preconditions
        #endregion //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement).Preconditions
        #region //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement).Body
        {
            // smart skipping, faster check before accessing
            if (exportConfigElement == null)
            {
                yield break;
            }

            var packageElements = exportConfigElement?.Element("packages".ToXName())?.Elements("package".ToXName());
            if (packageElements != null)
            {
                foreach (var item in ReadAsExportPackages(exportSelectorsMap, packageElements))
                {
                    yield return item;
                }                
            }
        }
        #endregion //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement).Body
        #region //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement).Postconditions
        #endregion //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement).Postconditions
        #endregion //Privates.ReadExportPackages(Dictionary<string, ExportSelectorConfiguration>, XElement)

        /// <summary>
        /// The default selector is mandatory, so a missing export, defaults or selector element
        /// throws, and so does a name that is not in the map. The name is the full text of the
        /// element and is matched with the dictionary's default case-sensitive comparison, so white
        /// space around the name makes the lookup fail.
        /// </summary>
        private static ExportSelectorUsage ReadDefaultExportSelector(string configurationFilePath, XElement exportConfigElement, Dictionary<string, ExportSelectorConfiguration> exportSelectorsMap)
        #region //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>)
        #region //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>).Preconditions
        #endregion //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>).Preconditions
        #region //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>).Body
        {
            var defaultsElement = exportConfigElement?.Element("defaults".ToXName());
            var selectorElement = defaultsElement?.Element("selector".ToXName());

            // asserting if default selector definition is there
            if (selectorElement == null)
            {
                throw new InvalidOperationException(Invariant($"Export Configuration is supposed to have a default selector defined. Invalid XML configuration at \"{configurationFilePath}\""));
            }

            ExportSelectorConfiguration defaultSelector;
            if (!exportSelectorsMap.TryGetValue(selectorElement.Value, out defaultSelector))
            {
                throw new InvalidOperationException(Invariant($"Export configuration at \"{configurationFilePath}\" is invalid. The export default selector \"{selectorElement.Value}\" is not part of the configuration."));
            }

            // The default usage carries no entity type, only the selector.
            var defaultExportSelector = new ExportSelectorUsage(null, defaultSelector);
            return defaultExportSelector;
        }
        #endregion //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>).Body
        #region //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>).Postconditions
        #endregion //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>).Postconditions
        #endregion //Privates.ReadDefaultExportSelector(String, XElement, Dictionary<string, ExportSelectorConfiguration>)

        /// <summary>
        /// Builds the list in file order and a name map from the same items. A selector without a
        /// name attribute has a null Name, which the dictionary rejects with ArgumentNullException.
        /// </summary>
        private static void ReadExportSelectors(string configurationFilePath, XElement exportConfigElement, out List<ExportSelectorConfiguration> exportSelectors, out Dictionary<string, ExportSelectorConfiguration> exportSelectorsMap)
        #region //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>)
        #region //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>).Preconditions
        #endregion //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>).Preconditions
        #region //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>).Body
        {
            var selectors = new List<ExportSelectorConfiguration>();
            var selectorsMap = new Dictionary<string, ExportSelectorConfiguration>();
            // Assigned up front, so both outputs are set even when no selector elements exist.
            exportSelectors = selectors;
            exportSelectorsMap = selectorsMap;

            var selectorElements = exportConfigElement?.Element("selectors".ToXName())?.Elements("selector".ToXName());
            if (selectorElements != null)
            {
                foreach (var item in ReadAsExportSelectors(selectorElements))
                {
                    selectors.Add(item);

                    // Names must be unique: if two selectors are named "std", the second one
                    // throws an exception that names "std".
                    if (selectorsMap.ContainsKey(item.Name))
                    {
                        throw new InvalidOperationException(Invariant($"Export configuration at \"{configurationFilePath}\" is invalid. The export selector name \"{item.Name}\" is a duplicate but must be unique."));
                    }

                    selectorsMap.Add(item.Name, item);
                }                
            }
        }
        #endregion //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>).Body
        #region //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>).Postconditions
        #endregion //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>).Postconditions
        #endregion //Privates.ReadExportSelectors(String, XElement, out List<ExportSelectorConfiguration>, out Dictionary<string, ExportSelectorConfiguration>)

        // ReSharper disable once CyclomaticComplexity
        #region //Implementations
        // HACK - was too lazy to implement proper XSD serialization, hence 2 different readings with XDocuments
        private static IEnumerable<ExportPackageConfiguration> ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration> exportSelectorsMap, IEnumerable<XElement> elements)
        #region //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>)
        #region //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Preconditions
        #endregion //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Preconditions
        #region //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Body
        {
            // smart skipping, faster check before accessing
            if (elements == null)
            {
                yield break;
            }

            // Runs lazily, so each package element is only parsed when the caller moves to it, and
            // a selector error surfaces during that enumeration.
            foreach (var element in elements)
            {
                if (element == null)
                {
                    continue;
                }

                var result = ReadAsExportPackageConfiguration(exportSelectorsMap, element);
                if (result != null)
                {
                    yield return result;
                }
            }
        }
        #endregion //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Body
        #region //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Postconditions
        #endregion //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Postconditions
        #endregion //Privates.Implementations.ReadAsExportPackages(Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>)

        // HACK - was too lazy to implement proper XSD serialization, hence 2 different readings with XDocuments
        private static IEnumerable<ExportSelectorConfiguration> ReadAsExportSelectors(IEnumerable<XElement> elements)
        #region //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>)
        #region //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>).Preconditions
        #endregion //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>).Preconditions
        #region //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>).Body
        {
            // smart skipping, faster check before accessing
            if (elements == null)
            {
                yield break;
            }

            foreach (var element in elements)
            {
                // Every selector element yields a configuration, including one with missing
                // attributes.
                var result = ReadAsExportSelectorConfiguration(element);
                if (result != null)
                {
                    yield return result;
                }
            }
        }
        #endregion //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>).Body
        #region //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>).Postconditions
        #endregion //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>).Postconditions
        #endregion //Privates.Implementations.ReadAsExportSelectors(IEnumerable<XElement>)

        // HACK - was too lazy to implement proper XSD serialization, hence 2 different readings with XDocuments
        private static RuntimeBulkConfiguration ReadAsRuntimeBulkConfiguration(XElement element)
        #region //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement)
        #region //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement).Preconditions
        #endregion //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement).Preconditions
        #region //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement).Body
        {
            // A missing element, or text that is not a whole number, becomes null and falls back
            // to a default. For example, <batch_size>500</batch_size> with no timeout element
            // gives 500 rows and 3600 seconds, and "abc" as the batch size gives 100. Zero or
            // negative numbers pass through unchanged.
            var batchSize = element?.Element("batch_size".ToXName())?.Value?.AsInt32();
            var timeout = element?.Element("timeout".ToXName())?.Value?.AsInt32();

            var result = new RuntimeBulkConfiguration(
                batchSizeInRows: batchSize ?? 100, 
                timeoutInSeconds: timeout ?? 60 * 60);

            return result;
        }
        #endregion //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement).Body
        #region //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement).Postconditions
        #endregion //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement).Postconditions
        #endregion //Privates.Implementations.ReadAsRuntimeBulkConfiguration(XElement)

        // HACK - was too lazy to implement proper XSD serialization, hence 2 different readings with XDocuments
        private static ExportSelectorConfiguration ReadAsExportSelectorConfiguration(XElement element)
        #region //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement)
        #region //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement).Preconditions
        #endregion //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement).Preconditions
        #region //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement).Body
        {
            // The name and type attributes are read without a namespace, because unprefixed XML
            // attributes belong to no namespace; a missing attribute leaves the matching value
            // null.
            var name = element?.Attribute("name")?.Value;
            var typeKey = element?.Attribute("type")?.Value;

            var result = new ExportSelectorConfiguration(name, typeKey);
            return result;
        }
        #endregion //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement).Body
        #region //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement).Postconditions
        #endregion //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement).Postconditions
        #endregion //Privates.Implementations.ReadAsExportSelectorConfiguration(XElement)

        // HACK - was too lazy to implement proper XSD serialization, hence 2 different readings with XDocuments
        private static ExportPackageConfiguration ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration> exportSelectorsMap, XElement element)
        #region //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement)
        #region //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement).Preconditions
        #endregion //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement).Preconditions
        #region //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement).Body
        {
            // grabbing logical name from element
            var logicalName = element?.Element("name".ToXName())?.Value;

            // fetching the selector elements that are specified under the "package/selectors" area
            var exportPackageSelectors = new List<ExportSelectorUsage>();
            // The logical name comes from the package's child name element and is null when that
            // element is absent. A missing or empty selectors element gives an empty list of
            // usages.
            var exportPackageSelectorElements = element?.Element("selectors".ToXName())?.Elements("selector".ToXName());
            // Enumerating here runs the lazy lookup, so an unknown selector name throws while this
            // package is being read.
            foreach (var item in ReadExportPackageSelectorUsages(logicalName, exportSelectorsMap, exportPackageSelectorElements))
            {
                exportPackageSelectors.Add(item);
            }

            // assembling export package configuration
            var result = new ExportPackageConfiguration(exportPackageSelectors, logicalName);
            return result;
        }
        #endregion //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement).Body
        #region //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement).Postconditions
        #endregion //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement).Postconditions
        #endregion //Privates.Implementations.ReadAsExportPackageConfiguration(Dictionary<string, ExportSelectorConfiguration>, XElement)

        // HACK - was too lazy to implement proper XSD serialization, hence 2 different readings with XDocuments
        private static IEnumerable<ExportSelectorUsage> ReadExportPackageSelectorUsages(string logicalPackageName, Dictionary<string, ExportSelectorConfiguration> exportSelectorsMap, IEnumerable<XElement> elements)
        #region //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>)
        #region //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Preconditions
        #endregion //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Preconditions
        #region //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Body
        {
            // smart skipping, faster check before accessing
            if (elements == null)
            {
                yield break;
            }

            foreach (var element in elements)
            {
                if (element == null)
                {
                    continue;
                }

                // The optional entityType attribute becomes the usage's entity type and is null
                // when absent; the text of the element is the selector name.
                var entityType = element?.Attribute("entityType")?.Value;
                var selectorKey = element.Value;
                
                ExportSelectorConfiguration selector;
                // The first unknown name throws InvalidOperationException naming the package, and
                // no usages of that package are kept.
                if (exportSelectorsMap.TryGetValue(selectorKey, out selector))
                {
                    yield return new ExportSelectorUsage(entityType, selector);
                }
                else
                {
                    throw new InvalidOperationException(Invariant($"Runtime configuration contains an invalid export selector reference for the package \"{logicalPackageName}\"."));
                }
            }
        }
        #endregion //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Body
        #region //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Postconditions
        #endregion //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>).Postconditions
        #endregion //Privates.Implementations.ReadExportPackageSelectorUsages(String, Dictionary<string, ExportSelectorConfiguration>, IEnumerable<XElement>)

        /// <summary>
        /// Parses with the invariant culture and turns only format and overflow errors into null.
        /// For example, " 250 " gives 250, "12.5" and "" give null, and "3000000000" overflows and
        /// also gives null.
        /// </summary>
        private static int? AsInt32(this string value)
        {
            try
            {
                return Convert.ToInt32(value, CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
            }
            catch (FormatException)
            {
            }

            return null;
        }

        // inherited universal namespace as a single constant
        private static XName ToXName(this string elementName)
        #region //Privates.Implementations.ToXName(String)
        #region //Privates.Implementations.ToXName(String).Preconditions
        #endregion //Privates.Implementations.ToXName(String).Preconditions
        #region //Privates.Implementations.ToXName(String).Body
        {
            // HACK - namespace would need to be versionable
            return XName.Get(elementName, @"http://xml.torderel.de/pws/lug/dbm-runtime-config/v1");
        }
        #endregion //Privates.Implementations.ToXName(String).Body
        #region //Privates.Implementations.ToXName(String).Postconditions
        #endregion //Privates.Implementations.ToXName(String).Postconditions
        #endregion //Privates.Implementations.ToXName(String)
        #endregion
    }
}
