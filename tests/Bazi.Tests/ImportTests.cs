/*
 * Tests the import of shuttle folders into SQLite target databases. The cases cover CSV packages
 * for each metadata version, a legacy DMT folder of ASC files, the older routine used without
 * metadata, the messages reported for failed metadata checks, and errors from malformed CSV. The
 * Import helper writes shuttle.xml and creates target.db along with companion databases named
 * target.torderel.db and target.D_LUG_PGM.db, which the tests read back. It then configures a work
 * item with batch size 1, prepares the import through Facade and runs ImportDataService. The
 * static builders Meta, Stream, Productivity and ProductivityOf assemble the shuttle XML, and
 * DialogAndSelectorTests uses them as well.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Pws.Lug.Bazi;
using Torderel.Pws.Lug.Bazi.Data;
using Torderel.Pws.Lug.Bazi.Dmt;
using Xunit;

namespace Bazi.Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Four columns (a bigint key, two text columns and a decimal(5,2)) are used for every
        /// target table, so each CSV must supply exactly four fields.
        /// </summary>
        private const string Kassen = "(objectId bigint, Betriebsnummer nvarchar(8), Satz decimal(5,2), Name nvarchar(40))";

        [Fact]
        public void ImportWritesCsvOfEachMetadataVersionIntoTheTargetTables()
        {
            using (var scratch = new Scratch())
            {
                // Version 1.0 data has no header. The quoted last field holds a semicolon and
                // doubled quotes, which decode to AOK; "Bayern". The second row's empty last field
                // becomes NULL. CRLF and LF both end a row, and the trailing blank line adds no
                // row.
                scratch.File("in/k415.csv", "1;01234567;14.60;\"AOK; \"\"Bayern\"\"\"\r\n2;98765432;15.50;\n\n");
                // Version 2.0 has a header that names only Name and objectId, in another order.
                // The expected row 3|NULL|NULL| shows that the quoted empty Name stays an empty
                // string, while the columns left out become NULL.
                scratch.File("in/k419.csv", "Name;objectId\n\"\";3\n");
                // Version 3.0 with a header. Its Meta call uses the lower-case content type csv,
                // which is accepted. The test expects the row in Shadow_k614 of the D_LUG_PGM
                // database and none in torderel's k614.
                scratch.File("in/k614.csv", "objectId;Betriebsnummer;Satz;Name\n4;11;1.5;Lohn\n");
                scratch.File("in/kanzlei.csv", "objectId;Name\n9;Kanzlei\n");
                // Client 1 has four streams, the first being __Container with neither data nor
                // metadata. Clients 2 and 3 carry the same Kanzlei package. The last productivity
                // belongs to the component Fremd.
                var shuttle = Shuttle(
                    Productivity(1, Stream("__Container", null, null), Stream("Kassen", "k415.csv", Meta("CSV", "1.0", "k415")), Stream("Werke", "k419.csv", Meta("CSV", "2.0", "k419")), Stream("Lohnarten", "k614.csv", Meta("csv", "3.0", "k614"))),
                    Productivity(2, Stream("Kanzlei", "kanzlei.csv", Meta("CSV", "3.0", "KANZLEI", "ChanceryData"))),
                    Productivity(3, Stream("Kanzlei", "kanzlei.csv", Meta("CSV", "3.0", "KANZLEI", "ChanceryData"))),
                    ProductivityOf("Fremd", 4, Stream("Kassen", "k415.csv", Meta("CSV", "1.0", "k415"))));

                var progress = new List<string>();
                var parameters = Import(scratch, shuttle, progress.Add, out var imported);

                // The three Lug productivities count, including client 3, whose only package was
                // skipped. The Fremd one does not count.
                Assert.Equal(3, imported);
                Assert.Equal(new[] { "1|01234567|14.6|AOK; \"Bayern\"", "2|98765432|15.5|NULL" }, scratch.Rows("target.torderel.db", "select * from k415"));
                Assert.Equal(new[] { "3|NULL|NULL|" }, scratch.Rows("target.torderel.db", "select * from k419"));
                Assert.Empty(scratch.Rows("target.torderel.db", "select * from k614"));
                Assert.Equal(new[] { "4|11|1.5|Lohn" }, scratch.Rows("target.D_LUG_PGM.db", "select * from Shadow_k614"));
                Assert.Equal(new[] { "9|NULL|NULL|Kanzlei" }, scratch.Rows("target.torderel.db", "select * from KANZLEI"));
                // The second Kanzlei package, from client 3, is only reported as already imported
                // in this run, so KANZLEI holds a single row.
                Assert.Equal(new[] { "PackageAlreadyImported: package \"Kanzlei\" [0] of Lug/1 4711/3 was imported already in this run." }, parameters.Messages);
                // The number before "von" is the stream's index out of the productivity's stream
                // count. With the container at index 0, Kassen reports 1 von 4 and Lohnarten 3 von
                // 4.
                Assert.Contains("1 von 4 Paketen eingespielt - Kassen (Berater 4711, Mandant 1): 2 Zeilen", progress);
                Assert.Contains("3 von 4 Paketen eingespielt - Lohnarten (Berater 4711, Mandant 1) - fertig", progress);
            }
        }

        [Fact]
        public void ALegacyDmtSourceIsExtractedAsAscContent()
        {
            using (var scratch = new Scratch())
            {
                // The source folder ends in .dmt, and its stream has no metadata, which is
                // expected to select the legacy ASC extraction.
                scratch.File("in.dmt/LOHN.ASC", "0001 GEHALT\n0002 URLAUB");
                var progress = new List<string>();

                var parameters = Import(scratch, "in.dmt", Productivity(1, Stream("LOHN", "LOHN.ASC", null)), progress.Add, out var imported);

                Assert.Equal(1, imported);
                Assert.Empty(parameters.Messages);
                // The content is expected to be written unchanged to LOHN.asc in the scratch
                // folder, next to the source folder, with a lower-case extension.
                Assert.Equal("0001 GEHALT\n0002 URLAUB", File.ReadAllText(scratch.Path("LOHN.asc")));
                Assert.Contains("0 von 1 Paketen eingespielt - LOHN (Berater 4711, Mandant 1): 2 Zeilen", progress);
            }
        }

        [Fact]
        public void WithoutMetadataTheOlderRoutineImportsTheCsv()
        {
            using (var scratch = new Scratch())
            {
                // The CSV lies outside any shuttle folder, has no header and has four fields
                // matching the four columns of k415.
                var data = scratch.File("k415.csv", "1;01234567;14.60;AOK\n");
                scratch.Database("target.db");
                scratch.Database("target.torderel.db", "create table k415 " + Kassen);
                using (var connections = new DatabaseConnectionManager())
                {
                    // TryGetOnce is expected to yield a connection for the existing target.db.
                    Assert.True(connections.TryGetOnce(scratch.Path("target.db"), out var connection));
                    // GetImplementation(null) returns a delegate, which is invoked at once with
                    // null for its first three arguments, the connection, the schema, the table,
                    // the generated entity name and the stream content.
                    ImportCsvBusinessProviderImplementation.GetImplementation(null)(null, null, null, connection, "torderel", "k415", DatabaseUtilities.GenerateDatabaseEntityName("torderel", "k415"), new DataStreamContent("Kassen", 0, null, data));
                }

                Assert.Equal(new[] { "1|01234567|14.6|AOK" }, scratch.Rows("target.torderel.db", "select * from k415"));
            }
        }

        /// <summary>
        /// Each metadata check has its own message. Cases: no metadata; version 3.1; content type
        /// XML; no content type, reported as ""; no package description; only a Shadow entity where
        /// Production is being imported.
        /// </summary>
        [Theory]
        [InlineData(null, "MissingPackageMetadata: package \"P\" [0] of Lug/1 4711/1 has no metadata.")]
        [InlineData("<PackageMetadata><PackageContentType>CSV</PackageContentType><MetadataVersion>3.1</MetadataVersion></PackageMetadata>", "UnsupportedPackageMetadata: package \"P\" [0] of Lug/1 4711/1 has metadata version 3.1, which is not supported.")]
        [InlineData("<PackageMetadata><PackageContentType>XML</PackageContentType><MetadataVersion>2.0</MetadataVersion></PackageMetadata>", "InvalidPackageContentType: package \"P\" [0] of Lug/1 4711/1 has the unknown content type \"XML\".")]
        [InlineData("<PackageMetadata><MetadataVersion>2.0</MetadataVersion></PackageMetadata>", "InvalidPackageContentType: package \"P\" [0] of Lug/1 4711/1 has the unknown content type \"\".")]
        [InlineData("<PackageMetadata><PackageContentType>CSV</PackageContentType><MetadataVersion>2.0</MetadataVersion></PackageMetadata>", "PackageDescriptionMissing: package \"P\" [0] of Lug/1 4711/1 has no package description with entities.")]
        [InlineData("<PackageMetadata><PackageContentType>CSV</PackageContentType><MetadataVersion>2.0</MetadataVersion><PackageDescription><Entities><Entity EntityType=\"Shadow\" TableName=\"k415\" /></Entities></PackageDescription></PackageMetadata>", "PackageEntityTypeToImportMissing: package \"P\" [0] of Lug/1 4711/1 has no entity of type \"Production\".")]
        public void EachFailedCheckIsReportedThroughItsHook(string metadata, string message)
        {
            using (var scratch = new Scratch())
            {
                scratch.File("in/p.csv", "1;2;3;4\n");

                var parameters = Import(scratch, "in", Productivity(1, Stream("P", "p.csv", metadata)), null, out var imported);

                // A failed check does not fail the productivity: it still counts as imported, and
                // nothing is written to k415.
                Assert.Equal(1, imported);
                Assert.Equal(new[] { message }, parameters.Messages);
                Assert.Empty(scratch.Rows("target.torderel.db", "select * from k415"));
            }
        }

        /// <summary>
        /// Cases: five fields for four columns; "x" where a bigint is expected; a quoted field that
        /// the end of the file leaves open. Unlike metadata checks, these are expected to escape
        /// from Import as InvalidDataException.
        /// </summary>
        [Theory]
        [InlineData("1;2;3;4;5\n", "has 5 fields, but the table has 4 columns")]
        [InlineData("x;2;3;4\n", "\"x\" is no value for the column objectId (Int64)")]
        [InlineData("1;\"2;3;4\n", "ends inside a quoted field")]
        public void MalformedCsvFailsTheProductivity(string csv, string message)
        {
            using (var scratch = new Scratch())
            {
                scratch.File("in/p.csv", csv);

                var error = Assert.Throws<InvalidDataException>(() => Import(scratch, "in", Productivity(1, Stream("P", "p.csv", Meta("CSV", "1.0", "k415"))), null, out var imported));

                Assert.Contains(message, error.Message);
            }
        }

        /// <summary>
        /// The metadata names one Production entity in schema torderel. The table string serves as
        /// both the logical name and the table name, and packageType defaults to ClientData.
        /// </summary>
        internal static string Meta(string contentType, string version, string table, string packageType = "ClientData")
        {
            return "<PackageMetadata><PackageContentType>" + contentType + "</PackageContentType><MetadataVersion>" + version + "</MetadataVersion><PackageType>" + packageType
                + "</PackageType><PackageDescription LogicalName=\"" + table + "\"><Entities><Entity EntityType=\"Production\" Schema=\"torderel\" TableName=\"" + table + "\" /></Entities></PackageDescription></PackageMetadata>";
        }

        /// <summary>
        /// A null data or metadata argument concatenates as an empty string. So Stream(..., null,
        /// null) yields an empty data attribute and an empty element.
        /// </summary>
        internal static string Stream(string package, string data, string metadata)
        {
            return "<stream package=\"" + package + "\" data=\"" + data + "\">" + metadata + "</stream>";
        }

        internal static string Productivity(int client, params string[] streams)
        {
            return ProductivityOf("Lug", client, streams);
        }

        internal static string ProductivityOf(string compId, int client, params string[] streams)
        {
            // The index attribute is spliced into each stream's opening tag, numbered in argument
            // order from 0. Each stream string holds "<stream " once.
            var indexed = streams.Select((s, i) => s.Replace("<stream ", "<stream index=\"" + i + "\" "));
            return "<productivity consultant=\"4711\" client=\"" + client + "\" compId=\"" + compId + "\" programNumber=\"1\">" + string.Concat(indexed) + "</productivity>";
        }

        private static string Shuttle(params string[] productivities)
        {
            return "<shuttle>" + string.Concat(productivities) + "</shuttle>";
        }

        private static ImportParameters Import(Scratch scratch, string shuttle, Action<string> progress, out int imported)
        {
            return Import(scratch, "in", shuttle, progress, out imported);
        }

        private static ImportParameters Import(Scratch scratch, string folder, string shuttle, Action<string> progress, out int imported)
        {
            // A lone productivity is wrapped in a shuttle element. A complete shuttle passes
            // through unchanged.
            if (!shuttle.StartsWith("<shuttle>", StringComparison.Ordinal))
            {
                shuttle = Shuttle(shuttle);
            }

            scratch.File(folder + "/shuttle.xml", shuttle);
            scratch.Database("target.db");
            // The four tables of schema torderel all use the Kassen columns. This lets every CSV
            // case target any of them.
            scratch.Database("target.torderel.db", "create table k415 " + Kassen + "; create table k419 " + Kassen + "; create table k614 " + Kassen + "; create table KANZLEI " + Kassen);
            scratch.Database("target.D_LUG_PGM.db", "create table Shadow_k614 " + Kassen);
            // A batch size of 1 puts each row into its own batch.
            var settings = scratch.File("settings.xml", Scratch.Settings("<runtime><defaults><bulk><batch_size>1</batch_size></bulk></defaults></runtime>" + Scratch.Export("<selector name=\"std\" type=\"ClientOnlySelector\"/>", "std")));
            using (var workItem = new WorkItem())
            {
                Facade.Configure(workItem, settings);
                var parameters = new ImportParameters
                {
                    ImportSourcePath = scratch.Path(folder),
                    TargetDatabaseFileName = scratch.Path("target.db"),
                    EntityTypeToImport = "Production",
                    NumberOfProductivities = 1,
                    ProgressBarUpdater = (fraction, text) => progress?.Invoke(text),
                };
                // PrepareImport runs against the configured work item before the import service is
                // added to it as a child and started on the folder.
                Facade.PrepareImport(workItem, parameters);
                imported = workItem.Items.AddNew<ImportDataService>().Import(scratch.Path(folder));
                // The parameters are returned so that tests can read the messages the import
                // reported.
                return parameters;
            }
        }
    }
}
