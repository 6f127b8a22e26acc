/*
 * Drives the import of one productivity's data packages. Import(ProductivityContent) resets the
 * package counters and walks each DataStreamContent: the container entry is skipped, metadata is
 * taken from the content's XML or from the legacy .dmt rule, the version is checked, and the
 * package goes to the ASC or CSV handler according to its content type. Every failed check calls
 * one of the abstract On... hooks and moves on to the next package; nothing is thrown. The CSV
 * path finds the target entity and leaves the writing to the derived class. Packages of exclusive
 * types are recorded under syncRoot so that each is imported only once per parameters value.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.BusinessProvider;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Framework.Diagnostics;
using System.Globalization;
using Torderel.Pws.Lug.Bazi.Config;
using Torderel.Pws.Lug.Bazi.Data;

namespace Torderel.Pws.Lug.Bazi.Dmt
{
    /// <summary>
    /// Generic base for package importers. TParameters is the parameter type held by the managed
    /// component, and it is also the key under which exclusive packages are tracked.
    /// </summary>
    public abstract class ImportBusinessProviderBase<TParameters> : DisposableBase, IPackageBasedImportBusinessProvider
        where TParameters : class
    {
        private const string TraceTopic = "Torderel.Pws.LugW32.Dbm";

        /// <summary>
        /// Compared ordinally and case-sensitively. A content with exactly this name is skipped
        /// before any metadata is read.
        /// </summary>
        private const string ContainerPackageName = "__Container";

        #region IProductivityChecker Members

        /// <summary>
        /// Validates the argument and then always reports false.
        /// </summary>
        public bool ExistsProductivity(Productivity productivity)
        {
            using (var methodTrace = Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivity))
            {
                Guard.ArgumentNotNull(productivity, "productivity");

                Tracer.SetMethodReturnValue(methodTrace, false);
                return false;
            }
        }

        /// <summary>
        /// Grants the role to any non-null productivity.
        /// </summary>
        public bool IsInRole(Productivity productivity)
        {
            using (var methodTrace = Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivity))
            {
                Guard.ArgumentNotNull(productivity, "productivity");

                Tracer.SetMethodReturnValue(methodTrace, true);
                return true;
            }
        }

        #endregion

        #region IDataSynchronization Members

        /// <summary>
        /// Nothing is released, and any guid yields true, including one that was never handed out.
        /// </summary>
        public bool RemoveLock(Guid lockingGuid)
        {
            using (var methodTrace = Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, lockingGuid))
            {
                Tracer.SetMethodReturnValue(methodTrace, true);
                return true;
            }
        }

        /// <summary>
        /// No lock is taken. Each call creates a fresh guid, traces it at verbose level and reports
        /// success, so two calls for the same productivity both succeed with different guids.
        /// </summary>
        public bool SetLock(Productivity productivity, out Guid lockingGuid)
        {
            using (var methodTrace = Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivity))
            {
                Guard.ArgumentNotNull(productivity, "productivity");

                lockingGuid = Guid.NewGuid();

                if (Tracer.ShouldTrace(Torderel.Framework.Diagnostics.Level.Verbose, TraceTopic))
                {
                    var verboseMsg = Extensions.AsCultureInvariant($"[{TracingPrefix}] [out] sperrId = {lockingGuid}");
                    Tracer.Verbose(TraceTopic, verboseMsg);
                }

                Tracer.SetMethodReturnValue(methodTrace, true);
                return true;
            }
        }


        /// <summary>
        /// Guards the exclusive-package bookkeeping. It is exposed through SyncRoot so that callers
        /// can serialize on the same object.
        /// </summary>
        private readonly object syncRoot = new object();

        public object SyncRoot => syncRoot;

        #region Backup-Algorithmus

        /// <summary>
        /// The counters must be reset before the packages are walked, because CurrentProgress reads
        /// them during the walk. The productivity counter rises only after all packages have
        /// returned, so an exception leaves it unchanged.
        /// </summary>
        public void Import(ProductivityContent productivityContent)
        {
            using (Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivityContent))
            {
                Guard.ArgumentNotNull(productivityContent, "productivityContent");
                NumberOfPackagesOfCurrentProductivity = productivityContent.DataStreamContents.Count;
                NumberOfImportedPackagesOfCurrentProductivity = 0;

                var productivity = productivityContent.Productivity;
                Import(productivity, productivityContent.DataStreamContents);

                NumberOfImportedProductivites += 1;
            }
        }

        /// <summary>
        /// Only validates the argument; no further work is done on commit or on rollback.
        /// </summary>
        public void Commit(Productivity productivity)
        {
            using (Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivity))
            {
                Guard.ArgumentNotNull(productivity, "productivity");
            }
        }

        public void Rollback(Productivity productivity)
        {
            using (Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivity))
            {
                Guard.ArgumentNotNull(productivity, "productivity");
            }
        }

        #endregion

        /// <summary>
        /// Current progress.
        /// </summary>
        protected float CurrentProgress
        {
            get
            {
                // Example: with NumberOfProductivities at 4, each productivity is worth 0.25.
                // After 2 finished productivities and 3 of 6 packages of the third, the result is
                // 0.5 × 0.25 + 2 × 0.25 = 0.625. Math.Max keeps the package fraction at 0 for a
                // productivity without packages instead of dividing by zero.
                float packageProgress = NumberOfImportedPackagesOfCurrentProductivity / Math.Max(1f, NumberOfPackagesOfCurrentProductivity);
                float productivityProgress = NumberOfImportedProductivites;
                return (packageProgress * ProgressPartPerProductivity) + (productivityProgress * ProgressPartPerProductivity);
            }
        }

        /// <summary>
        /// Provides the number of productivites to import. (Must be provided be the derived class.)
        /// </summary>
        protected abstract float NumberOfProductivities { get; }

        /// <summary>
        /// These are floats so that the divisions in CurrentProgress are not integer divisions.
        /// They are cast to int only for the progress text.
        /// </summary>
        private float NumberOfImportedProductivites { get; set; } = 0;
        private float NumberOfPackagesOfCurrentProductivity { get; set; } = 0;
        private float NumberOfImportedPackagesOfCurrentProductivity { get; set; } = 0;

        private float ProgressPartPerProductivity
        {
            get
            {
                // The share of the whole run that one productivity owns, e.g. 0.25 when there are
                // four productivities.
                return 1 / NumberOfProductivities;
            }
        }
        #endregion

        #region DataImportWorker related infrastructure
        // Herkunfts-Datei auf der zu importiert wird (evtl. leer)
        // --> Legacy-Code für die Übergangszeit. Wir benötigen eigentlich den gesamten Quellpfad.
        // Tritt nur noch auf, falls kein Meta-XML vorhanden ist!
        protected abstract string ImportSourcePath { get; }

        // EntityType, der für den Import verwendet werden soll
        protected abstract string EntityTypeToImport { get; }

        // TracingPrefix für rt-tracing
        protected abstract string TracingPrefix { get; }

        protected abstract void OnMissingPackageMetadata(Productivity productivity, DataStreamContent content);

        protected abstract void OnUnsupportedPackageMetadata(Productivity productivity, DataStreamContent content, PackageMetadata packageMetadata);

        protected abstract void OnInvalidPackageContentType(Productivity productivity, DataStreamContent content, PackageMetadata packageMetadata);

        protected abstract void OnPackageAlreadyImported(Productivity productivity, DataStreamContent content);

        protected abstract void OnPackageDescriptionMissing(Productivity productivity, DataStreamContent content);

        protected abstract void OnPackageEntityTypeToImportMissing(Productivity productivity, DataStreamContent content);
        protected abstract string GetImportProgressText(Productivity productivity, DataStreamContent content);

        protected abstract void OnImportAscContent(
            Action<long> onRowsStreamedCallback,
            Productivity productivity,
            PackageMetadata packageMetadata,
            DataStreamContent content);

        protected abstract void OnImportCsvContent(
            Action<long> onRowsStreamedCallback,
            TParameters parameters,
            Productivity productivity,
            PackageMetadata packageMetadata,
            PackageDescription packageDescription,
            string schema,
            string tableName,
            string databaseEntityName,
            DataStreamContent content);

        /// <summary>
        /// Maps lower-cased content types to handlers. Lookups lower-case the metadata value too,
        /// so "Csv" and "CSV" reach the same handler.
        /// </summary>
        private readonly Dictionary<string, ImportDelegate> ImportsByContentTypes = new Dictionary<string, ImportDelegate>();

        [InjectionConstructor]
        protected ImportBusinessProviderBase(WorkItem workItem, string workItemParameterStateKey)
        {
            this.BusinessProviderComponent = new ManagedBusinessProviderComponent<TParameters>(
                workItem, workItemParameterStateKey);

            ImportsByContentTypes.Add("ASC".ToLowerInvariant(), ExtractAscContent);
            ImportsByContentTypes.Add("CSV".ToLowerInvariant(), ImportCsvContent);

            // Null when there is no work item or its state holds no ProgressProxy under this key.
            // Every progress report then becomes a no-op through the null-conditional calls.
            Progress = workItem?.State[ProgressProxy.StateKey] as ProgressProxy;
        }

        private delegate void ImportDelegate(
            Action<long> onRowsStreamedCallback,
            Productivity productivity,
            PackageMetadata packageMetadata,
            DataStreamContent content);

        /// <summary>
        /// Null entries are skipped without being counted. Every non-null entry raises the
        /// imported-package counter once its Import returns, including the skipped container and
        /// rejected packages.
        /// </summary>
        private void Import(Productivity productivity, IList<DataStreamContent> contents)
        {
            using (Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivity, contents))
            {
                Guard.ArgumentNotNull(contents, nameof(contents));

                foreach (var content in contents)
                {
                    if (content == null)
                    {
                        continue;
                    }

                    if (Tracer.ShouldTrace(Level.Information, TraceTopic))
                    {
                        var logMsg = Extensions.AsCultureInvariant($"[{TracingPrefix}] Importing contents for package \"{content.PackageName}\" [{content.StreamIndex}].");
                        Tracer.Information(TraceTopic, logMsg);
                    }

                    Import(productivity, content);
                    NumberOfImportedPackagesOfCurrentProductivity += 1;
                }
            }
        }

        private void Import(Productivity productivity, DataStreamContent content)
        {
            using (Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, this, productivity, content))
            {
                Guard.ArgumentNotNull(content, nameof(content));

                // At this point the counter still holds the number of packages finished before
                // this one, so the first package shows 0 of N.
                string progressMessage = string.Format(
                    CultureInfo.CurrentUICulture,
                    Resources.CommonProgressText,
                    (int)NumberOfImportedPackagesOfCurrentProductivity,
                    (int)NumberOfPackagesOfCurrentProductivity,
                    GetImportProgressText(productivity, content));

                // The literal "{0}" is passed as an argument so that it survives this first
                // format. It becomes the slot that reportProgress later fills with the row count.
                string progressMessageWithRows = string.Format(
                    CultureInfo.CurrentUICulture,
                    Resources.CommonProgressTextWithRows,
                    (int)NumberOfImportedPackagesOfCurrentProductivity,
                    (int)NumberOfPackagesOfCurrentProductivity,
                    GetImportProgressText(productivity, content),
                    "{0}");

                // Handed to the handlers as the row callback. A positive count produces the rows
                // text; zero produces whatever text progressMessage holds at the moment of the
                // call.
                Action<long> reportProgress = rowCount =>
                {
                    if (rowCount > 0)
                    {
                        var rowsMessage = string.Format(CultureInfo.CurrentUICulture, progressMessageWithRows, rowCount);
                        Progress?.Advance(CurrentProgress, rowsMessage);
                        return;
                    }

                    Progress?.Advance(CurrentProgress, progressMessage);
                };

                if (string.CompareOrdinal(content.PackageName, ContainerPackageName) == 0)
                {
                    if (Tracer.ShouldTrace(Level.Verbose, TraceTopic))
                    {
                        var verboseMsg = Extensions.AsCultureInvariant($"[{TracingPrefix}] Skipping {ContainerPackageName}.");
                        Tracer.Verbose(TraceTopic, verboseMsg);
                    }

                    return;
                }

                // Metadata comes from the content's XML first. The legacy .dmt rule is tried only
                // when that gives null, and if it also fails the package is reported as missing
                // and skipped.
                var packageMetadata = MetadataFactory.Deserialize<PackageMetadata>(content.AdditionalMetaInformation);
                if (packageMetadata == null)
                {
                    packageMetadata = TryCreateUsingLegacyInformation();
                }

                if (packageMetadata == null)
                {
                    OnMissingPackageMetadata(productivity, content);
                    return;
                }

                // Each rejection returns right after its hook, so the remaining packages in the
                // list are still imported.
                if (!SupportsVersion(packageMetadata))
                {
                    OnUnsupportedPackageMetadata(productivity, content, packageMetadata);
                    return;
                }

                ImportDelegate importDelegate;
                if (!ImportsByContentTypes.TryGetValue((packageMetadata.PackageContentType ?? string.Empty).ToLowerInvariant(), out importDelegate))
                {
                    OnInvalidPackageContentType(productivity, content, packageMetadata);
                    return;
                }

                // Progress is reported once before the handler runs and once after it. The lambda
                // reads the captured progressMessage variable, so appending the completion suffix
                // below changes the text of the second report.
                reportProgress(0);
                importDelegate(reportProgress, productivity, packageMetadata, content);

                progressMessage = progressMessage + " - " + Resources.ProgressCompleteSuffix;
                reportProgress(0);
            }
        }

        /// <summary>
        /// Only a source path ending in .dmt, in any letter case, gets synthetic ASC metadata at
        /// version 3.0; that passes SupportsVersion and routes to the ASC handler. A null path or
        /// any other path yields null.
        /// </summary>
        private PackageMetadata TryCreateUsingLegacyInformation()
        {
            // Use legacy-"metadata".
            bool supportsDmtFile = ImportSourcePath?.EndsWith(".dmt", StringComparison.OrdinalIgnoreCase) ?? false;
            if (!supportsDmtFile)
            {
                return null;
            }
            return new PackageMetadata
            {
                PackageContentType = "ASC",
                MetadataVersion = "3.0",
            };
        }

        /// <summary>
        /// ASC packages get no checks here; they go straight to the derived class.
        /// </summary>
        private void ExtractAscContent(
            Action<long> onRowsStreamedCallback,
            Productivity productivity,
            PackageMetadata packageMetadata,
            DataStreamContent content)
        {
            OnImportAscContent(onRowsStreamedCallback, productivity, packageMetadata, content);
        }

        private void ImportCsvContent(
            Action<long> onRowsStreamedCallback,
            Productivity productivity,
            PackageMetadata packageMetadata,
            DataStreamContent content)
        {
            using (Tracer.TraceMethod(Level.Verbose, TraceTopic, this, productivity, packageMetadata, content))
            {
                Guard.ArgumentNotNull(productivity, nameof(productivity));
                Guard.ArgumentNotNull(packageMetadata, nameof(packageMetadata));
                Guard.ArgumentNotNull(content, nameof(content));

                // Without parameters the package is dropped with no hook call and no bookkeeping.
                var parameters = BusinessProviderComponent?.Parameters;
                if (parameters == null)
                {
                    return;
                }

                if (AlreadyImported(parameters, packageMetadata, content.PackageName))
                {
                    OnPackageAlreadyImported(productivity, content);
                    return;
                }

                // Sanity-check
                var packageDescription = packageMetadata.PackageDescription;
                // The target table is looked up in the entity list, so both the description and
                // its entity list must exist.
                if (packageDescription == null || packageDescription.Entities == null)
                {
                    OnPackageDescriptionMissing(productivity, content);
                    return;
                }

                // Get entity (target: database-object)
                var entityToImport = packageDescription.Entities.FindByEntityType(EntityTypeToImport);
                // Only the entity whose type equals EntityTypeToImport is used. A package that
                // lacks it is reported and skipped.
                if (entityToImport == null)
                {
                    OnPackageEntityTypeToImportMissing(productivity, content);
                    return;
                }

                // Track info
                if (Tracer.ShouldTrace(Level.Verbose, TraceTopic))
                {
                    var verboseMsg = Extensions.AsCultureInvariant($"[{TracingPrefix}] The packages was written using meta data version \"{packageMetadata.MetadataVersion}\"");
                    Tracer.Verbose(TraceTopic, verboseMsg);
                }

                var schema = entityToImport.Schema;
                var tableName = entityToImport.TableName;
                // The schema and table name go to the derived class together with the combined
                // name built from the entity.
                var databaseEntityName = DatabaseUtilities.GenerateDatabaseEntityName(entityToImport);

                // Add additional trace info
                if (Tracer.ShouldTrace(Level.Information, TraceTopic))
                {
                    var logMsg = Extensions.AsCultureInvariant($"[{TracingPrefix}] Processing package \"{content.PackageName}\" [{content.StreamIndex}] using \"{entityToImport.EntityType}\" as target entity (Schema/Table [{entityToImport.Schema}].[{entityToImport.TableName}])");
                    Tracer.Information(TraceTopic, logMsg);
                }

                OnImportCsvContent(
                    onRowsStreamedCallback,
                    parameters,
                    productivity,
                    packageMetadata,
                    packageDescription,
                    schema,
                    tableName,
                    databaseEntityName,
                    content);

                // The package is recorded only after OnImportCsvContent returns. If that call
                // throws, the package stays unmarked and a later import may take it again.
                CompleteImportProcess(parameters, packageMetadata, content.PackageName);
            }
        }

        /// <summary>
        /// Non-exclusive packages are never considered imported. Example: a ChanceryData package
        /// whose name is already recorded for the same parameters is rejected, while one with
        /// another name or under other parameters goes through.
        /// </summary>
        private bool AlreadyImported(TParameters parameters, PackageMetadata packageMetadata, string packageName)
        {
            if (!MustBeImportOnlyOnce(packageMetadata))
            {
                return false;
            }

            lock (syncRoot)
            {
                var processedPackages = GetExclusivePackages(parameters);
                return processedPackages.Contains(packageName);
            }
        }

        private void CompleteImportProcess(TParameters parameters, PackageMetadata packageMetadata, string packageName)
        {
            if (!MustBeImportOnlyOnce(packageMetadata))
            {
                return;
            }

            lock (syncRoot)
            {
                var processedPackages = GetExclusivePackages(parameters);
                processedPackages.Add(packageName);
            }
        }

        /// <summary>
        /// A package is exclusive when its type appears in ExclusivePackageTypes, which holds only
        /// ChanceryData.
        /// </summary>
        private static bool MustBeImportOnlyOnce(PackageMetadata packageMetadata)
        {
            return Array.IndexOf(ExclusivePackageTypes, packageMetadata.PackageType) >= 0;
        }

        /// <summary>
        /// Creates the set on first use for a parameters value. The lock is re-entrant, so calling
        /// this from inside the locks of AlreadyImported or CompleteImportProcess on the same
        /// thread does not block.
        /// </summary>
        private HashSet<string> GetExclusivePackages(TParameters parameters)
        {
            HashSet<string> processedPackages;

            lock (syncRoot)
            {
                if (!ExclusivelyImportedPackages.TryGetValue(parameters, out processedPackages))
                {
                    ExclusivelyImportedPackages.Add(parameters, processedPackages = new HashSet<string>());
                }
            }

            return processedPackages;
        }

        private static readonly CompositePackageType[] ExclusivePackageTypes = new[]
        {
            CompositePackageType.ChanceryData,
        };

        /// <summary>
        /// Holds one set of package names per parameters value, keyed by TParameters' own equality.
        /// The sets use the default string comparer, so names match case-sensitively.
        /// </summary>
        private readonly Dictionary<TParameters, HashSet<string>> ExclusivelyImportedPackages = new Dictionary<TParameters, HashSet<string>>();

        private ProgressProxy Progress { get; }

        #endregion

        protected ManagedBusinessProviderComponent<TParameters> BusinessProviderComponent { get; private set; }

        #region IVersion Members

        /// <summary>
        /// Accepts metadata whose version is not newer than 3.0 by asking whether 3.0 is greater
        /// than or equal to it. Null metadata is rejected, and the legacy metadata at 3.0 passes.
        /// </summary>
        public bool SupportsVersion(PackageMetadata metadata)
        {
            using (var methodTrace = Tracer.TraceMethod(Level.Verbose, TraceTopic, TracingPrefix, null, metadata))
            {
                if (metadata == null)
                {
                    return false;
                }

                string metadataVersion = metadata.MetadataVersion;
                bool supportsVersion = Extensions.IsVersionGreaterThanOrEquals("3.0", metadataVersion);

                Tracer.SetMethodReturnValue(methodTrace, supportsVersion);
                return supportsVersion;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Base disposal runs first. On explicit disposal the handler map and the exclusive-package
        /// sets are emptied and the managed component is disposed, so a later Import reports every
        /// content type as invalid.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // base
            base.Dispose(disposing);

            // own
            if (disposing)
            {
                this.ImportsByContentTypes?.Clear();
                this.ExclusivelyImportedPackages?.Clear();

                this.BusinessProviderComponent?.Dispose();
            }
        }

        #endregion
    }
}
