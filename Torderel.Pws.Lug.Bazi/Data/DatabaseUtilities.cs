/*
 * Builds the SQL text and bulk copy objects used to copy payroll tables: bracketed entity names
 * feed the plain select and delete statements, each client gets a fixed block of object IDs, and
 * bulk copies take their batch size and timeout from runtime configuration.
 */
using Torderel.Framework.Diagnostics;
using System.Data.SqlClient;
using Torderel.Pws.Lug.Bazi.Config;

namespace Torderel.Pws.Lug.Bazi.Data
{
    using System;

    public static class DatabaseUtilities
    {
        public const long ObjectIdMultiplier = 1000000000000;

        private const long MaximumObjectIdsPerClient = 999999999999;

        public static string GenerateDeleteCommand(string entityName)
        {
            return "delete from " + entityName;
        }

        public static string GenerateSelectCommand(string entityName)
        {
            Guard.ArgumentNotNull(entityName, nameof(entityName));
            return "select * from " + entityName;
        }

        public static ObjectIdBoundary RetrieveObjectIdBoundaries(int clientNumber)
        {
            var result = new ObjectIdBoundary();
            result.ClientNumber = clientNumber;
            // The int client number is widened to long before multiplying, so client 3 gets
            // 3000000000000 through 3999999999999, and the ranges of neighbouring clients never
            // overlap.
            result.LowerBoundary = clientNumber * ObjectIdMultiplier;
            result.UpperBoundary = result.LowerBoundary + MaximumObjectIdsPerClient;
            return result;
        }

        public static string GenerateDatabaseEntityName(DatabaseEntityDescription entity)
        {
            Guard.ArgumentNotNull(entity, nameof(entity));
            return GenerateDatabaseEntityName(entity.Schema, entity.TableName);
        }

        public static string GenerateDatabaseEntityName(string schema, string tableName)
        {
            Guard.ArgumentNotNull(tableName, nameof(tableName));
            if (string.IsNullOrEmpty(schema))
            {
                // Closing brackets are doubled so the name cannot end the brackets early, e.g.
                // table a]b becomes [a]]b]; an empty schema is treated like null and gives a
                // one-part name.
                return "[" + tableName.Replace("]", "]]") + "]";
            }
            else
            {
                return "[" + schema.Replace("]", "]]") + "].[" + tableName.Replace("]", "]]") + "]";
            }
        }

        public static SqlBulkCopy CreateBulkCopy(RuntimeBulkConfiguration bulkConfiguration,SqlConnection targetConnection,SqlBulkCopyOptions options,SqlTransaction transaction)
        {
            // When the configuration or either of its values is null, batches and progress
            // notifications fall back to 100 rows and the timeout to 3600 seconds.
            return new SqlBulkCopy(targetConnection, options, transaction)
            {
                NotifyAfter = bulkConfiguration?.BatchSizeInRows ?? 100,
                BatchSize = bulkConfiguration?.BatchSizeInRows ?? 100,
                BulkCopyTimeout = bulkConfiguration?.TimeoutInSeconds ?? 3600,
                EnableStreaming = true
            };
        }
    }
}
