/*
 * The importer that ImportDataService creates. It takes its ImportParameters from the work item's
 * state, imports CSV packages into the target database through the routine that fits the metadata
 * version, and extracts ASC packages (legacy .dmt sources) as files beside the target database for
 * the legacy import. Every rejected package is traced and reported in the parameters' Messages,
 * named by its kind (the kinds of QueryResult.ErrorType, and PackageAlreadyImported).
 */
using System;
using System.Data.SqlClient;
using System.IO;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Pws.Lug.Bazi.Config;
using Torderel.Pws.Lug.Bazi.Data;

namespace Torderel.Pws.Lug.Bazi.Dmt
{
    /// <summary>
    /// Passes ParametersStateKey to its base constructor; Facade.PrepareImport stores the
    /// ImportParameters under that same key in the work item's state, and Parameters then reads
    /// them through BusinessProviderComponent. Each OnXxx rejection override gives a kind name and
    /// a phrase to Report, which traces the message and appends it to Messages. CSV content is
    /// written through the connection that the injected DatabaseConnectionManager keeps per target
    /// file, using the routine chosen from the package metadata. ASC content is copied byte for
    /// byte to a file. Parameters may be null; Report and the overridden properties tolerate that,
    /// while RequireParameters throws.
    /// </summary>
    public class ImportBusinessProvider : ImportBusinessProviderBase<ImportParameters>
    {
        /// <summary>
        /// Must match the key Facade.PrepareImport writes under, or the provider finds no
        /// parameters.
        /// </summary>
        internal const string ParametersStateKey = "__ImportParameters__";

        private const string TraceTopic = "Torderel.Pws.LugW32.Dbm";

        /// <summary>
        /// Kept so that OnImportCsvContent can look up the DbmConfigurationService among the work
        /// item's services.
        /// </summary>
        private readonly WorkItem workItem;

        [InjectionConstructor]
        public ImportBusinessProvider(WorkItem workItem)
            : base(workItem, ParametersStateKey)
        {
            this.workItem = workItem;
        }

        /// <summary>
        /// Must be set before the first CSV package, because OnImportCsvContent dereferences it
        /// without a check.
        /// </summary>
        [Dependency]
        public DatabaseConnectionManager Connections { get; set; }

        /// <summary>
        /// Never below 1: missing parameters give 1, a count of 0 or a negative count gives
        /// Math.Max(1, 0) = 1.
        /// </summary>
        protected override float NumberOfProductivities => Math.Max(1, Parameters?.NumberOfProductivities ?? 1);

        protected override string ImportSourcePath => Parameters?.ImportSourcePath;

        protected override string EntityTypeToImport => Parameters?.EntityTypeToImport;

        protected override string TracingPrefix => "Bazi.Import";

        /// <summary>
        /// Null while the work item has not been prepared with PrepareImport.
        /// </summary>
        private ImportParameters Parameters => BusinessProviderComponent.Parameters;

        protected override void OnMissingPackageMetadata(Productivity productivity, DataStreamContent content)
        {
            Report("MissingPackageMetadata", productivity, content, "has no metadata");
        }

        protected override void OnUnsupportedPackageMetadata(Productivity productivity, DataStreamContent content, PackageMetadata packageMetadata)
        {
            Report("UnsupportedPackageMetadata", productivity, content, Extensions.AsCultureInvariant($"has metadata version {packageMetadata.MetadataVersion}, which is not supported"));
        }

        protected override void OnInvalidPackageContentType(Productivity productivity, DataStreamContent content, PackageMetadata packageMetadata)
        {
            Report("InvalidPackageContentType", productivity, content, Extensions.AsCultureInvariant($"has the unknown content type \"{packageMetadata.PackageContentType}\""));
        }

        protected override void OnPackageAlreadyImported(Productivity productivity, DataStreamContent content)
        {
            Report("PackageAlreadyImported", productivity, content, "was imported already in this run");
        }

        protected override void OnPackageDescriptionMissing(Productivity productivity, DataStreamContent content)
        {
            Report("PackageDescriptionMissing", productivity, content, "has no package description with entities");
        }

        protected override void OnPackageEntityTypeToImportMissing(Productivity productivity, DataStreamContent content)
        {
            Report("PackageEntityTypeToImportMissing", productivity, content, Extensions.AsCultureInvariant($"has no entity of type \"{EntityTypeToImport}\""));
        }

        protected override string GetImportProgressText(Productivity productivity, DataStreamContent content)
        {
            // A null productivity leaves both numbers empty instead of throwing.
            return Extensions.AsCultureInvariant($"{content.PackageName} (Berater {productivity?.ConsultantNumber}, Mandant {productivity?.ClientNumber})");
        }

        /// <summary>
        /// Writes the content unchanged to "PackageName.asc" in the target database's folder and
        /// reports its lines as rows.
        /// </summary>
        protected override void OnImportAscContent(Action<long> onRowsStreamedCallback, Productivity productivity, PackageMetadata packageMetadata, DataStreamContent content)
        {
            // Only the last segment of the package name is kept, so a target "C:\db\t.mdf" and
            // package "k614" give "C:\db\k614.asc"; an existing file is overwritten.
            var targetFolder = Path.GetDirectoryName(Path.GetFullPath(RequireParameters().TargetDatabaseFileName));
            var fileName = Path.Combine(targetFolder, Path.GetFileName(content.PackageName) + ".asc");
            long lines = 0;
            // Starting at '\n' makes an empty stream count 0 lines, because the final adjustment
            // then adds nothing.
            var last = (int)'\n';
            var buffer = new byte[81920];
            using (var source = content.CreateReadableStream())
            using (var target = File.Create(fileName))
            {
                int read;
                while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
                {
                    target.Write(buffer, 0, read);
                    for (var i = 0; i < read; i++)
                    {
                        // Counts LF bytes only, so "a\nb" gives 1 here and 1 more after the loop
                        // (2 lines), while "a\nb\n" gives 2 with nothing added.
                        lines += buffer[i] == '\n' ? 1 : 0;
                    }

                    // Only the last byte of the whole stream matters for the adjustment after the
                    // loop, so keeping the last byte of each chunk is enough.
                    last = buffer[read - 1];
                }
            }

            // A last line without a line break counts too.
            lines += last == '\n' ? 0 : 1;
            onRowsStreamedCallback?.Invoke(lines);
        }

        protected override void OnImportCsvContent(Action<long> onRowsStreamedCallback, ImportParameters parameters, Productivity productivity, PackageMetadata packageMetadata, PackageDescription packageDescription, string schema, string tableName, string databaseEntityName, DataStreamContent content)
        {
            SqlConnection connection;
            // The manager returns the same open connection for every package with this target
            // file; a file that cannot be opened fails this package with an exception instead of
            // skipping it.
            if (!Connections.TryGetOnce(parameters.TargetDatabaseFileName, out connection))
            {
                throw new InvalidOperationException("Unable to retrieve a sql server target connection. Please check if the target database file name is correct.");
            }

            // Null when Facade.Configure has not registered a configuration service; the routine
            // is then handed null.
            var runtimeConfiguration = this.workItem.Services.Get<DbmConfigurationService>()?.RuntimeConfiguration;
            var import = ImportCsvBusinessProviderImplementation.GetImplementation(packageMetadata);
            import(onRowsStreamedCallback, runtimeConfiguration, packageMetadata, connection, schema, tableName, databaseEntityName, content);
        }

        /// <summary>
        /// In this file, only the ASC path uses it, because that path needs the target file name to
        /// build its output path.
        /// </summary>
        private ImportParameters RequireParameters()
        {
            var parameters = Parameters;
            if (parameters == null)
            {
                throw new InvalidOperationException("The import has no parameters. Please prepare the work item for the import first.");
            }

            return parameters;
        }

        private void Report(string kind, Productivity productivity, DataStreamContent content, string text)
        {
            // The message holds the kind, the package name, its stream index in brackets, the
            // productivity as text and the phrase, for example "PackageAlreadyImported: package
            // "k614" [2] of … was imported already in this run."
            var message = Extensions.AsCultureInvariant($"{kind}: package \"{content.PackageName}\" [{content.StreamIndex}] of {productivity} {text}.");
            Tracer.Information(TraceTopic, "[" + TracingPrefix + "] " + message);
            // The message is always traced, but it is recorded in Messages only when parameters
            // exist.
            Parameters?.Messages.Add(message);
        }
    }
}
