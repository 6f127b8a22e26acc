/*
 * Tests the filters the import dialogs apply to productivities, how an export selector is picked
 * for a package and an entity type, the select commands the two selector types build, and version
 * string comparison. The selector tests share Configure. It registers three selectors, one of them
 * with an unknown type, and a single package ZI_Konflikt whose selector usages differ per test.
 * The work item Configure returns is owned and disposed by the caller.
 */
using System;
using System.Linq;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Pws.Lug.Bazi;
using Torderel.Pws.Lug.Bazi.Data;
using Torderel.Pws.Lug.Bazi.Dmt;
using Xunit;

namespace Bazi.Tests
{
    public class DialogAndSelectorTests
    {
        [Fact]
        public void ImportDialogsListTheirProductivitiesOfAPackage()
        {
            using (var scratch = new Scratch())
            using (var workItem = new WorkItem())
            {
                // Five productivities: Lug client 0, Lug client 1, Fremd client 2, a streamless
                // Lug entry with consultant 0 and client 3, and Fremd client 0. ToString renders
                // them as compId/programNumber consultant/client.
                scratch.File("in/shuttle.xml", "<shuttle>" + ImportTests.Productivity(0) + ImportTests.Productivity(1) + ImportTests.ProductivityOf("Fremd", 2)
                    + "<productivity consultant=\"0\" client=\"3\" compId=\"Lug\" programNumber=\"1\" />" + ImportTests.ProductivityOf("Fremd", 0) + "</shuttle>");
                // ShuttleFile.Read parses shuttle.xml in the given folder, and only each content's
                // productivity is kept.
                var productivities = ShuttleFile.Read(scratch.Path("in")).Select(c => c.Productivity).ToList();
                var chancery = new ImportDialogChanceryBehaviour(workItem);

                var listed = productivities.Where(new ImportDialogBehaviour(workItem).GetProductivityPredicate(Facade.GetComponentId()));
                var chanceryListed = productivities.Where(chancery.GetProductivityPredicate(Facade.GetComponentId()));

                // The plain dialog is expected to list only the own component's client 1 entry.
                // The chancery dialog is expected to list the client 0 entries of both components,
                // and the consultant 0 entry shows up in neither.
                Assert.Equal(new[] { "Lug/1 4711/1" }, listed.Select(p => p.ToString()));
                Assert.Equal(new[] { "Lug/1 4711/0", "Fremd/1 4711/0" }, chanceryListed.Select(p => p.ToString()));
                Assert.Equal("Kanzlei einspielen", chancery.GetDialogTitle());
            }
        }

        [Theory]
        [InlineData("Production", "ZiKonfliktSelector")]
        [InlineData("Shadow", "ClientOnlySelector")]
        public void TheConfiguredSelectorBuildsTheClientsSelectCommand(string entityType, string selectorType)
        {
            // Production is mapped to the zi selector. Any other entity type falls through to the
            // default std.
            using (var workItem = Configure("<selector entityType=\"Production\">zi</selector>"))
            {
                var entity = new DatabaseEntityDescription { EntityType = entityType, Schema = "torderel", TableName = "ZI_Konflikt" };
                var selector = Facade.GetExportSelector(workItem, "ZI_Konflikt", entityType);

                // The same selector builds a command for a client data package and one for a
                // shared data package, both for client 7.
                var command = selector.GenerateSelectCommand(new Productivity { ClientNumber = 7 }, new CompositePackage { PackageType = CompositePackageType.ClientData }, entity);
                var shared = selector.GenerateSelectCommand(new Productivity { ClientNumber = 7 }, new CompositePackage { PackageType = CompositePackageType.SharedData }, entity);

                Assert.Equal(selectorType, selector.GetType().Name);
                // Client 7 yields the objectId range 7000000000000 to 7999999999999: the client
                // number followed by twelve zeros or twelve nines. Both selector types are
                // expected to give the same bounds.
                Assert.Equal(7000000000000L, command.Parameters["@lowerObjectId"].Value);
                Assert.Equal(7999999999999L, command.Parameters["@upperObjectId"].Value);
                // The zi selector's text contains a tab-separated FROM clause, while the std
                // selector builds a single-line query over the objectId range.
                Assert.Contains(entityType == "Production" ? "FROM\t[torderel].[ZI_Konflikt]" : "select * from [torderel].[ZI_Konflikt] where objectId between @lowerObjectId and @upperObjectId", command.CommandText);
                // Only the zi selector adds @clientId. FirstOrDefault together with ?. gives null
                // when the parameter is absent, so the std case compares against null.
                Assert.Equal(entityType == "Production" ? 7 : (object)null, command.Parameters.FirstOrDefault(p => p.ParameterName == "@clientId")?.Value);
                // For shared data, both selectors are expected to return a query whose where
                // clause is always false and which has no parameters, so no rows are read.
                Assert.Equal("select * from [torderel].[ZI_Konflikt] where 1 = 0", shared.CommandText);
                Assert.Empty(shared.Parameters);
            }
        }

        /// <summary>
        /// In the first case, a usage without an entity type matches the type Other and wins over
        /// the default std. In the second case, there is no usage, so even Production gets the
        /// default.
        /// </summary>
        [Theory]
        [InlineData("<selector>zi</selector>", "Other", "ZiKonfliktSelector")]
        [InlineData("", "Production", "ClientOnlySelector")]
        public void APackageUsageWithoutEntityTypeComesBeforeTheDefault(string usages, string entityType, string selectorType)
        {
            using (var workItem = Configure(usages))
            {
                Assert.Equal(selectorType, Facade.GetExportSelector(workItem, "ZI_Konflikt", entityType).GetType().Name);
            }
        }

        [Fact]
        public void AnUnknownSelectorTypeIsRejected()
        {
            // Configure accepts the selector type NoSuchSelector. The error is expected only once
            // the selector is resolved for a package.
            using (var workItem = Configure("<selector>bad</selector>"))
            {
                var error = Assert.Throws<InvalidOperationException>(() => Facade.GetExportSelector(workItem, "ZI_Konflikt", "Production"));

                Assert.Contains("names the unknown selector type \"NoSuchSelector\"", error.Message);
            }
        }

        /// <summary>
        /// Cases: 10.0 ≥ 9.0 shows that parts are compared as numbers, not as text. "3" equals
        /// "3.0", so a missing part counts as zero. 3.0 is below 3.0.1. A null other version counts
        /// as met. A non-numeric part such as "x" makes the result false.
        /// </summary>
        [Theory]
        [InlineData("10.0", "9.0", true)]
        [InlineData("3", "3.0", true)]
        [InlineData("2.0", "3.0", false)]
        [InlineData("3.0", "3.0.1", false)]
        [InlineData("3.0", null, true)]
        [InlineData("1.x", "1.0", false)]
        public void VersionsCompareNumericallyPartByPart(string version, string otherVersion, bool expected)
        {
            Assert.Equal(expected, Extensions.IsVersionGreaterThanOrEquals(version, otherVersion));
        }

        private static WorkItem Configure(string usages)
        {
            var workItem = new WorkItem();
            // The scratch folder is deleted when this using block ends, before the work item is
            // returned. Configure therefore has to read everything it needs from settings.xml
            // while the file still exists.
            using (var scratch = new Scratch())
            {
                var selectors = "<selector name=\"std\" type=\"ClientOnlySelector\"/><selector name=\"zi\" type=\"ZiKonfliktSelector\"/><selector name=\"bad\" type=\"NoSuchSelector\"/>";
                Facade.Configure(workItem, scratch.File("settings.xml", Scratch.Settings(Scratch.Export(selectors, "std", "<package><name>ZI_Konflikt</name><selectors>" + usages + "</selectors></package>"))));
            }

            return workItem;
        }
    }
}
