/*
 * Tests Facade.Stream, which copies the rows of each package from the entity of one type in the
 * source databases to the entity of another type in the target databases. Prepare creates source
 * and target files with their per-schema companions, seeds k415 with three rows and configures the
 * work item with batch size 2. Parameters streams Production to Shadow and records each progress
 * call as fraction:text. The cases cover a full copy, a package that lacks the target entity type,
 * missing database files and a copy that fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Lug.Bazi;
using Torderel.Pws.Lug.Bazi.Data;
using Xunit;

namespace Bazi.Tests
{
    public class StreamTests
    {
        private const string Table = "(objectId bigint, Name nvarchar(20), Satz decimal(5,2))";

        [Fact]
        public void StreamCopiesEachPackageFromTheSourceToTheTargetEntity()
        {
            using (var scratch = new Scratch())
            using (var workItem = new WorkItem())
            {
                var progress = Prepare(scratch, workItem);
                // Leer maps to k614, which exists but has no rows.
                var parameters = Parameters(scratch, progress, Package("Kassen", "k415"), Package("Leer", "k614"));

                Facade.Stream(workItem, parameters);

                // Rows are expected in source order, and the NULL rate stays NULL.
                Assert.Equal(new[] { "1|A|14.6", "2|B|NULL", "3|C|15.5" }, scratch.Rows("target.D_LUG_PGM.db", "select * from Shadow_k415"));
                Assert.Empty(scratch.Rows("target.D_LUG_PGM.db", "select * from Shadow_k614"));
                // The fraction is the share of packages done: 0 before the first and 0.5 before
                // the second of two. With batch size 2 and three rows, only one row count line
                // appears. The empty Leer package has none.
                Assert.Equal(
                    new[]
                    {
                        "0:0 von 2 Paketen kopiert - kopiere Kassen",
                        "0:0 von 2 Paketen kopiert - kopiere Kassen: 2 Zeilen",
                        "0:0 von 2 Paketen kopiert - kopiere Kassen - fertig",
                        "0.5:1 von 2 Paketen kopiert - kopiere Leer",
                        "0.5:1 von 2 Paketen kopiert - kopiere Leer - fertig",
                    },
                    progress);
            }
        }

        [Fact]
        public void APackageWithoutTheTargetEntityTypeEndsTheRun()
        {
            using (var scratch = new Scratch())
            using (var workItem = new WorkItem())
            {
                var progress = Prepare(scratch, workItem);
                // Take(1) keeps only the Production entity, which Package puts first, so this
                // package has no Shadow entity.
                var lacking = new PackageDescription { LogicalName = "Ohne", Entities = Package("Ohne", "k415").Entities.Take(1).ToList() };

                // The incomplete package comes first. Its error is expected to stop the run before
                // Kassen is copied, which the empty Shadow_k415 confirms.
                var error = Assert.Throws<InvalidOperationException>(() => Facade.Stream(workItem, Parameters(scratch, progress, lacking, Package("Kassen", "k415"))));

                Assert.Contains("No entity type for \"Shadow\" found in package \"Ohne\"", error.Message);
                Assert.Empty(scratch.Rows("target.D_LUG_PGM.db", "select * from Shadow_k415"));
            }
        }

        [Theory]
        [InlineData("nowhere.db", "target.db", "source connection. Please check if the source")]
        [InlineData("source.db", "nowhere.db", "target connection. Please check if the target")]
        [InlineData("source.db", "", "StreamDatabaseParameters are invalid")]
        public void AMissingDatabaseEndsInItsError(string source, string target, string message)
        {
            using (var scratch = new Scratch())
            using (var workItem = new WorkItem())
            {
                var parameters = Parameters(scratch, Prepare(scratch, workItem), Package("Kassen", "k415"));
                parameters.SourceDatabaseFileName = scratch.Path(source);
                // An empty name is kept as it is rather than combined with the folder. Combining
                // would turn it into a non-empty path.
                parameters.TargetDatabaseFileName = target.Length == 0 ? target : scratch.Path(target);

                var error = Assert.Throws<InvalidOperationException>(() => Facade.Stream(workItem, parameters));

                Assert.Contains(message, error.Message);
            }
        }

        [Fact]
        public void ACopyThatFailsNamesBothEntities()
        {
            using (var scratch = new Scratch())
            using (var workItem = new WorkItem())
            {
                // k999 exists in neither the source nor the target.
                var parameters = Parameters(scratch, Prepare(scratch, workItem), Package("Fehlt", "k999"));

                var error = Assert.Throws<InvalidOperationException>(() => Facade.Stream(workItem, parameters));

                Assert.Contains("from entity \"[torderel].[k999]\" to \"[D_LUG_PGM].[Shadow_k999]\"", error.Message);
                // The inner exception is expected to carry SQLite's own message about the missing
                // table.
                Assert.Contains("no such table", error.InnerException.Message);
            }
        }

        /// <summary>
        /// Every package gets a Production entity in torderel and a Shadow entity in D_LUG_PGM
        /// named with the Shadow_ prefix, in that order.
        /// </summary>
        internal static PackageDescription Package(string name, string table)
        {
            return new PackageDescription
            {
                LogicalName = name,
                Entities = new List<DatabaseEntityDescription>
                {
                    new DatabaseEntityDescription { EntityType = "Production", Schema = "torderel", TableName = table },
                    new DatabaseEntityDescription { EntityType = "Shadow", Schema = "D_LUG_PGM", TableName = "Shadow_" + table },
                },
            };
        }

        private static List<string> Prepare(Scratch scratch, WorkItem workItem)
        {
            scratch.Database("source.db");
            // A single multi-row insert seeds three rows, with a NULL rate in the second.
            scratch.Database("source.torderel.db", "create table k415 " + Table + "; create table k614 " + Table + "; insert into k415 values (1, 'A', 14.6), (2, 'B', null), (3, 'C', 15.5)");
            scratch.Database("target.db");
            scratch.Database("target.D_LUG_PGM.db", "create table Shadow_k415 " + Table + "; create table Shadow_k614 " + Table);
            // A batch size of 2 splits the three seeded rows into two batches.
            var settings = scratch.File("settings.xml", Scratch.Settings("<runtime><defaults><bulk><batch_size>2</batch_size></bulk></defaults></runtime>" + Scratch.Export("<selector name=\"std\" type=\"ClientOnlySelector\"/>", "std")));
            Facade.Configure(workItem, settings);
            return new List<string>();
        }

        private static StreamDatabaseParameters Parameters(Scratch scratch, List<string> progress, params PackageDescription[] packages)
        {
            return new StreamDatabaseParameters
            {
                SourceDatabaseFileName = scratch.Path("source.db"),
                TargetDatabaseFileName = scratch.Path("target.db"),
                EntityTypeToStreamFrom = "Production",
                EntityTypeToStreamTo = "Shadow",
                Packages = packages,
                ProgressBarUpdater = (fraction, text) => progress.Add(fraction.ToString(System.Globalization.CultureInfo.InvariantCulture) + ":" + text),
            };
        }
    }
}
