/*
 * Wraps the bulk-copy settings and ensures that they are always present.
 */
using System.Diagnostics.CodeAnalysis;

namespace Torderel.Pws.Lug.Bazi.Config
{
    public class RuntimeConfiguration
    {
        public RuntimeBulkConfiguration Bulk { get; }

        public RuntimeConfiguration(RuntimeBulkConfiguration bulk)
        {
            // A null argument gives a batch size of 100 rows and a timeout of 3600 seconds.
            Bulk = bulk ?? CreateDefaultRuntimeBulkConfiguration();
        }

        private static RuntimeBulkConfiguration CreateDefaultRuntimeBulkConfiguration()
        {
            return new RuntimeBulkConfiguration(batchSizeInRows: 100, timeoutInSeconds: 60 * 60);
        }
    }
}
