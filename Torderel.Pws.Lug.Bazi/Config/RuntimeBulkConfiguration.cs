/*
 * Holds the bulk-copy batch size in rows and the timeout in seconds.
 */
using System.Diagnostics.CodeAnalysis;

namespace Torderel.Pws.Lug.Bazi.Config
{
    public class RuntimeBulkConfiguration
    {
        /// <summary>
        /// The only constructor overwrites both of these initial values.
        /// </summary>
        public int BatchSizeInRows { get; } = 100;
        public int TimeoutInSeconds { get; } = 60;

        public RuntimeBulkConfiguration(int batchSizeInRows, int timeoutInSeconds)
        {
            BatchSizeInRows = batchSizeInRows;
            TimeoutInSeconds = timeoutInSeconds;
        }
    }
}
