/*
 * Tests how the settings XML built by Scratch is loaded: the runtime bulk settings, and the export
 * configuration's selectors, packages and default selector. Each test writes settings.xml into a
 * temporary folder. It then either passes the file to Facade.Configure on a work item or reads it
 * directly with ConfigurationLoader. Valid files are checked value by value, including the
 * fallbacks, while broken selector setups are expected to throw with a message that names the
 * fault.
 */
using System;
using System.Linq;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Lug.Bazi;
using Torderel.Pws.Lug.Bazi.Config;
using Xunit;

namespace Bazi.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Two selectors, std and zi, are shared by the tests below. std is given as the default
        /// wherever Scratch.Export is called with it.
        /// </summary>
        private const string Selectors = "<selector name=\"std\" type=\"ClientOnlySelector\"/><selector name=\"zi\" type=\"ZiKonfliktSelector\"/>";

        [Fact]
        public void RuntimeConfigurationReachesTheWorkItems()
        {
            using (var scratch = new Scratch())
            using (var workItem = new WorkItem())
            {
                // The bulk values sit under runtime/defaults. An export section with std as
                // default is appended, so the file also carries a complete export configuration.
                var settings = scratch.File("settings.xml", Scratch.Settings("<runtime><defaults><bulk><batch_size>500</batch_size><timeout>600</timeout></bulk></defaults></runtime>" + Scratch.Export(Selectors, "std")));
                Facade.Configure(workItem, settings);

                // The child work item is added after Configure. Reading the service from it shows
                // that the configuration is expected to reach work items added later, not only the
                // configured one.
                var child = workItem.Items.AddNew<WorkItem>();
                var bulk = child.Services.Get<DbmConfigurationService>().RuntimeConfiguration.Bulk;
                Assert.Equal(500, bulk.BatchSizeInRows);
                Assert.Equal(600, bulk.TimeoutInSeconds);
            }
        }

        /// <summary>
        /// Cases traced: "abc" is not a number, so rows fall back to 100, while " 250 " still
        /// parses despite the spaces. 3000000000 is beyond the int range and 12.5 is no integer, so
        /// both fall back to 100 and 3600. A timeout of 0 is kept as 0, not treated as missing. No
        /// bulk element at all gives both defaults.
        /// </summary>
        [Theory]
        [InlineData("<bulk><batch_size>abc</batch_size><timeout> 250 </timeout></bulk>", 100, 250)]
        [InlineData("<bulk><batch_size>3000000000</batch_size><timeout>12.5</timeout></bulk>", 100, 3600)]
        [InlineData("<bulk><timeout>0</timeout></bulk>", 100, 0)]
        [InlineData("", 100, 3600)]
        public void MissingOrNonNumericBulkValuesFallBackToDefaults(string bulk, int rows, int seconds)
        {
            using (var scratch = new Scratch())
            {
                var settings = scratch.File("settings.xml", Scratch.Settings("<runtime><defaults>" + bulk + "</defaults></runtime>"));

                // No work item is involved here: the loader reads the file directly.
                var configuration = ConfigurationLoader.LoadRuntimeConfiguration(settings);

                Assert.Equal(rows, configuration.Bulk.BatchSizeInRows);
                Assert.Equal(seconds, configuration.Bulk.TimeoutInSeconds);
            }
        }

        [Fact]
        public void ExportConfigurationResolvesSelectorsPackagesAndDefault()
        {
            using (var scratch = new Scratch())
            using (var workItem = new WorkItem())
            {
                // ZI_Konflikt has two usages, one limited to the entity type Production and one
                // without an entity type. Leer has no usages at all.
                var packages = "<package><name>ZI_Konflikt</name><selectors><selector entityType=\"Production\">zi</selector><selector>std</selector></selectors></package><package><name>Leer</name></package>";
                var settings = scratch.File("settings.xml", Scratch.Settings(Scratch.Export(Selectors, "std", packages)));

                var configuration = Facade.Configure(workItem, settings).ExportConfiguration;

                // Selectors are expected in document order, each pairing its name with its type
                // key.
                Assert.Equal(new[] { "std:ClientOnlySelector", "zi:ZiKonfliktSelector" }, configuration.Selectors.Select(s => s.Name + ":" + s.TypeKey));
                // Assert.Same requires the default to refer to the very instance in the selector
                // list, not an equal copy.
                Assert.Same(configuration.Selectors[0], configuration.DefaultSelector.Selector);
                Assert.Equal(new[] { "ZI_Konflikt", "Leer" }, configuration.Packages.Select(p => p.LogicalName));
                // The usage without an entityType attribute concatenates as an empty string, so it
                // appears as ":std".
                Assert.Equal(new[] { "Production:zi", ":std" }, configuration.Packages[0].Selectors.Select(u => u.EntityType + ":" + u.Selector.Name));
                Assert.Empty(configuration.Packages[1].Selectors);
            }
        }

        /// <summary>
        /// Cases in order: the default names a selector that is not defined; a selector name
        /// appears twice; a package refers to an undefined selector; there are no selectors element
        /// but a default is given; there is neither a selectors element nor a defaults element.
        /// </summary>
        [Theory]
        [InlineData("<selector name=\"std\" type=\"a\"/>", "other", "", "default selector \"other\" is not part of")]
        [InlineData("<selector name=\"std\" type=\"a\"/><selector name=\"std\" type=\"b\"/>", "std", "", "selector name \"std\" is a duplicate")]
        [InlineData("<selector name=\"std\" type=\"a\"/>", "std", "<package><name>P</name><selectors><selector>zi</selector></selectors></package>", "selector reference for the package \"P\"")]
        [InlineData(null, "std", "", "default selector \"std\" is not part of")]
        [InlineData(null, null, "", "supposed to have a default selector")]
        public void InvalidSelectorReferencesAreRejected(string selectors, string defaultSelector, string packages, string message)
        {
            using (var scratch = new Scratch())
            {
                // A null argument leaves the element out entirely, rather than writing it empty.
                // This lets the last two cases test missing sections.
                var export = selectors == null ? "<export>" : "<export><selectors>" + selectors + "</selectors>";
                export += defaultSelector == null ? string.Empty : "<defaults><selector>" + defaultSelector + "</selector></defaults>";
                var settings = scratch.File("settings.xml", Scratch.Settings(export + "<packages>" + packages + "</packages></export>"));

                var error = Assert.Throws<InvalidOperationException>(() => ConfigurationLoader.LoadExportConfiguration(settings));

                Assert.Contains(message, error.Message);
            }
        }

        [Fact]
        public void ASelectorWithoutNameIsRejected()
        {
            using (var scratch = new Scratch())
            {
                // The selector has a type but no name attribute. Unlike the broken references
                // above, this is expected to throw ArgumentNullException.
                var settings = scratch.File("settings.xml", Scratch.Settings(Scratch.Export("<selector type=\"a\"/>", "std")));

                Assert.Throws<ArgumentNullException>(() => ConfigurationLoader.LoadExportConfiguration(settings));
            }
        }
    }
}
