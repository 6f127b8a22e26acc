/*
 * A routine that writes one CSV data stream into its target table (see
 * ImportCsvBusinessProviderImplementation.GetImplementation).
 */
using System;
using System.Data.SqlClient;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Pws.Lug.Bazi.Config;

namespace Torderel.Pws.Lug.Bazi.Dmt
{
    public delegate void ImportCsvDataStreamAction(
        Action<long> onRowsStreamedCallback,
        RuntimeConfiguration runtimeConfiguration,
        PackageMetadata packageMetadata,
        SqlConnection connection,
        string schema,
        string tableName,
        string databaseEntityName,
        DataStreamContent content);
}
