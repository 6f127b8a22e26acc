/*
 * Chooses and runs the bulk-copy routine for a CSV package. GetImplementation picks the 3.0
 * routine when the metadata version is at least 3.0, and the older routine otherwise. The 3.0
 * routine only redirects selected tables to shadow tables and then calls the older routine. The
 * older routine reads the package stream as CSV shaped after the target table and streams the rows
 * into SQL Server with SqlBulkCopy, forwarding the copied-row counts to the caller's callback.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Torderel.Pws.Lug.Bazi.Config;
using Torderel.Framework.Diagnostics;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Pws.Lug.Bazi.Data;
using Torderel.Pws.Lug.Bazi.Framework.Collections;

namespace Torderel.Pws.Lug.Bazi.Dmt
{
    public static class ImportCsvBusinessProviderImplementation
    {
        private const string TraceTopic = "Torderel.Pws.LugW32.Dbm";

        /// <summary>
        /// Equality ignores case, so the Contains check below matches "K614" as well as "k614".
        /// </summary>
        private class OrdinalIgnoreCaseComparer : IEqualityComparer<string>
        {
            public bool Equals(string x, string y)
            {
                return string.Compare(x, y, StringComparison.OrdinalIgnoreCase) == 0;
            }

            public int GetHashCode(string obj)
            {
                if (obj == null)
                {
                    return 0;
                }

                return obj.GetHashCode();
            }
        }

        /// <summary>
        /// Tables whose rows go to a Shadow_ table in the D_LUG_PGM schema instead of the named
        /// table.
        /// </summary>
        private static readonly HashSet<string> TableNamesToImportIntoShadowInsteadToProd = new HashSet<string>
        {
            "k614",
            "k468",
            "k469",
        };

        public static ImportCsvDataStreamAction GetImplementation(PackageMetadata packageMetadata)
        {
            // Null metadata selects the older routine.
            if (packageMetadata != null &&
               Extensions.IsVersionGreaterThanOrEquals(packageMetadata.MetadataVersion, "3.0"))
            {
                return ImportData_StartingWithV3_0;
            }

            return ImportData_StartingWithV1_0;
        }

        private static void ImportData_StartingWithV1_0(
            Action<long> onRowsStreamedCallback,
            RuntimeConfiguration runtimeConfiguration,
            PackageMetadata packageMetadata,
            SqlConnection connection,
            string schema,
            string tableName,
            string databaseEntityName,
            DataStreamContent content)
        {
            using (Stream contentStream = content.CreateReadableStream())
            {
                using (var dataReader = new DataReader2StreamBase())
                {
                    // Metadata older than 2.0 only produces a trace note here; the reader is
                    // created the same way for every version.
                    if (!Extensions.IsVersionGreaterThanOrEquals(packageMetadata?.MetadataVersion, "2.0") &&
                        Tracer.ShouldTrace(Torderel.Framework.Diagnostics.Level.Verbose, TraceTopic))
                    {
                        Tracer.Verbose(TraceTopic, "Using NO headline for import");
                    }

                    using (var tableReader = dataReader.ReadCsv(
                        contentStream,
                        connection,
                        null,
                        connection.Database,
                        schema,
                        tableName))
                    {
                        // With TableLock, the copy holds a bulk update lock on the destination
                        // table for the whole write.
                        using (var bulkCopyOp = DatabaseUtilities.CreateBulkCopy(
                      runtimeConfiguration?.Bulk,
                      connection,
                      SqlBulkCopyOptions.TableLock,
                      null))
                        {
                            // SqlRowsCopied reports the running total of rows copied so far, which
                            // the callback turns into the rows progress text.
                            bulkCopyOp.SqlRowsCopied += (sender, e) => onRowsStreamedCallback?.Invoke(e.RowsCopied);

                            bulkCopyOp.DestinationTableName = databaseEntityName;

                            bulkCopyOp.WriteToServer(tableReader);

                            bulkCopyOp.Close();
                        }
                    }
                }
            }
        }

        private static void ImportData_StartingWithV3_0(
            Action<long> onRowsStreamedCallback,
            RuntimeConfiguration runtimeConfiguration,
            PackageMetadata packageMetadata,
            SqlConnection connection,
            string schema,
            string tableName,
            string databaseEntityName,
            DataStreamContent content)
        {
            // Example: tableName "k614" becomes schema D_LUG_PGM and table "Shadow_k614". The
            // entity name is rebuilt because the one passed in still names the original table.
            if (TableNamesToImportIntoShadowInsteadToProd.Contains(tableName, new OrdinalIgnoreCaseComparer()))
            {
                schema = "D_LUG_PGM";
                tableName = "Shadow_" + tableName;
                databaseEntityName = DatabaseUtilities.GenerateDatabaseEntityName(schema, tableName);
            }

            ImportData_StartingWithV1_0(
               onRowsStreamedCallback,
               runtimeConfiguration,
               packageMetadata,
               connection,
               schema,
               tableName,
               databaseEntityName,
               content);
        }
    }
}
