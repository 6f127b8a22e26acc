/*
 * Copies the tables of each requested package from a source database to a target database as a
 * work item. Execute stores the parameters and a progress proxy, then runs the work item. The
 * OnRunStarted override validates the parameters, fetches both connections from the injected
 * connection manager and reads the bulk settings from the DbmConfigurationService. StreamEntities
 * then walks the packages in order, the package overload of StreamEntity resolves the source and
 * target entity, and the innermost StreamEntity reads the source table and bulk-copies it into the
 * target table. One shared callback turns row counts into progress messages, and the first failure
 * ends the whole run.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

using Torderel.Framework.Diagnostics;
using Torderel.Framework.Diagnostics.RealTimeTracing;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.WorkItemModel;

using Torderel.Pws.Lug.Bazi.Config;

// ReSharper disable once CheckNamespace
namespace Torderel.Pws.Lug.Bazi.Data
{
    /// <summary>
    /// Each Execute call overwrites the Parameters and Progress properties that OnRunStarted later
    /// reads, so the stored state always belongs to the most recent call.
    /// </summary>
    internal sealed class StreamDatabaseWorkItem : WorkItem
    {
        #region Construction and Destruction
        /// <summary>
        /// Traces the hash code so that this instance can be matched with the line written by
        /// Dispose.
        /// </summary>
        public StreamDatabaseWorkItem()
        #region //Construction and destruction
        #region //Construction and destruction.Preconditions

        #endregion //Construction and destruction.Preconditions
        #region //Construction and destruction.Body
        {
            // The message is only formatted when tracing is switched on.
            if (Tracer.ShouldTrace())
            {
                Tracer.Verbose("Creating a new instance of StreamDatabaseWorkItem #{0}", GetHashCode());
            }
        }
        #endregion //Construction and destruction.Body
        #region //Construction and destruction.Postconditions

        #endregion //Construction and destruction.Postconditions
        #endregion //Construction and destruction
        #endregion

        #region Publics
        #region //Dependencies
        /// <summary>
        /// GetConnections calls this without a null check, so it must be set before Execute;
        /// otherwise OnRunStarted fails with a NullReferenceException.
        /// </summary>
        [Dependency]
        public DatabaseConnectionManager Connections { get; set; }
        #endregion //Dependencies

        #region //Publics

        /// <summary>
        /// A null parameters argument throws at the guard before any state is touched. Parameters
        /// and Progress are assigned before Run because OnRunStarted reads them through the
        /// properties rather than through arguments.
        /// </summary>
        public void Execute(StreamDatabaseParameters parameters)
        #region //Publics.Execute(StreamDatabaseParameters)
        #region //Publics.Execute(StreamDatabaseParameters).Preconditions
        #endregion //Publics.Execute(StreamDatabaseParameters).Preconditions
        #region //Publics.Execute(StreamDatabaseParameters).Body
        {
            #region //--Real time tracing--
            using (var scope = new TraceScope(BaziComponent.FacadeModule.Stream, "Stream"))
            {
                #endregion //--Real time tracing--
                #region //--Normal tracing--
                using (Tracer.TraceMethod(this, parameters))
                {
                    #endregion //--Normal tracing--
                    #region //Implementation
                    Guard.ArgumentNotNull(parameters, nameof(parameters));

                    // initializing current items
                    this.Parameters = parameters;
                    // The proxy wraps the caller's ProgressBarUpdater, and StreamEntities reaches
                    // it through the Progress property.
                    this.Progress = new ProgressProxy(parameters.ProgressBarUpdater);

                    // running the work item; which will execute the work
                    this.Run();
#endregion //Implementation
                    #region //--Real time tracing--
                    // Reached only when Run returns normally, so a failed run leaves the trace
                    // scope without Done.
                    scope.Done();
                }
            }
            #endregion //--Real time tracing--
        }
        #endregion //Publics.Execute(StreamDatabaseParameters).Body
        #region //Publics.Execute(StreamDatabaseParameters).Postconditions
        #endregion //Publics.Execute(StreamDatabaseParameters).Postconditions
        #endregion //Publics.Execute(StreamDatabaseParameters)
        #endregion //Publics

        #endregion

        #region Internals
        #region //Properties
        /// <summary>
        /// Null until Execute has run; OnRunStarted passes it to ValidateParameters, which rejects
        /// null.
        /// </summary>
        private StreamDatabaseParameters Parameters { get; set; }
        /// <summary>
        /// Passed to StreamEntities, which calls Advance on it with the package's share of the work
        /// and the message text.
        /// </summary>
        private ProgressProxy Progress { get; set; }
        #endregion //Properties
        #endregion

        #region Protecteds
        #region //--Overrides--
        /// <summary>
        /// The base call comes first, then validation, so invalid parameters fail before the
        /// connection manager is asked for anything.
        /// </summary>
        protected override void OnRunStarted()
        #region //Protecteds.OnRunStarted()
        #region //Protecteds.OnRunStarted().Preconditions
        #endregion //Protecteds.OnRunStarted().Preconditions
        #region //Protecteds.OnRunStarted().Body
        {
            using (Tracer.TraceMethod(this))
            {
                // calling base class
                base.OnRunStarted();

                // validate what is there to validate
                ValidateParameters(this.Parameters);

                // retrieve connections to db
                SqlConnection sourceConnection, targetConnection;
                // Throws InvalidOperationException if either connection cannot be obtained; the
                // source is tried first.
                this.GetConnections(this.Parameters, out sourceConnection, out targetConnection);

                // set up all other stuff
                var sourceEntityType = this.Parameters.EntityTypeToStreamFrom;
                var targetEntityType = this.Parameters.EntityTypeToStreamTo;
                // Null when no DbmConfigurationService is registered; the null is still passed
                // down, and the innermost StreamEntity then hands a null Bulk to CreateBulkCopy.
                var runtimeConfiguration = Services.Get<DbmConfigurationService>()?.RuntimeConfiguration;

                if (Tracer.ShouldTrace())
                {
                    Tracer.Verbose(
                        @"Streaming database contents from ""{0}"" to ""{1}"". Stream from entity types ""{2}"" to ""{3}"".",
                        this.Parameters.SourceDatabaseFileName,
                        this.Parameters.TargetDatabaseFileName,
                        this.Parameters.EntityTypeToStreamFrom,
                        this.Parameters.EntityTypeToStreamTo);
                }

                // stream entities
                StreamEntities(this.Progress, runtimeConfiguration, sourceConnection, targetConnection, this.Parameters.Packages, sourceEntityType, targetEntityType);
            }
        }
        #endregion //Protecteds.OnRunStarted().Body
        #region //Protecteds.OnRunStarted().Postconditions
        #endregion //Protecteds.OnRunStarted().Postconditions
        #endregion //Protecteds.OnRunStarted()
        /// <summary>
        /// Only adds a trace line, keyed by the same hash code as the constructor trace, before the
        /// base disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        #region //Protecteds.Dispose(Boolean)
        #region //Protecteds.Dispose(Boolean).Preconditions
        #endregion //Protecteds.Dispose(Boolean).Preconditions
        #region //Protecteds.Dispose(Boolean).Body
        {
            if (Tracer.ShouldTrace())
            {
                Tracer.Verbose("Disposing StreamDatabaseWorkItem #{0}", this.GetHashCode());
            }

            base.Dispose(disposing);
        }
        #endregion //Protecteds.Dispose(Boolean).Body
        #region //Protecteds.Dispose(Boolean).Postconditions
        #endregion //Protecteds.Dispose(Boolean).Postconditions
        #endregion //Protecteds.Dispose(Boolean)
        #endregion //--Overrides--
        #endregion

        #region Privates
        #region //Implementations
        //- reteives the speculative database connections -
        private void GetConnections(StreamDatabaseParameters parameters, out SqlConnection sourceConnection, out SqlConnection targetConnection)
        #region //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection)
        #region //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection).Preconditions
        #endregion //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection).Preconditions
        #region //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection).Body
        {
            // The database file names themselves are passed to the connection manager as its
            // lookup keys.
            var sourceConnectionString = parameters.SourceDatabaseFileName; // HACK: We have to set the name of the source database
            var targetConnectionString = parameters.TargetDatabaseFileName; // HACK: We have to set the name of the target database

            // If the source lookup fails, the target is never looked up.
            if (!this.Connections.TryGetOnce(sourceConnectionString, out sourceConnection))
            {
                targetConnection = null;
                throw new InvalidOperationException("Unable to retrieve a sql server source connection. Please check if the source database file name is correct.");
            }

            if (!this.Connections.TryGetOnce(targetConnectionString, out targetConnection))
            {
                throw new InvalidOperationException("Unable to retrieve a sql server target connection. Please check if the target database file name is correct.");
            }
        }
        #endregion //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection).Body
        #region //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection).Postconditions
        #endregion //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection).Postconditions
        #endregion //Privates.Implementations.GetConnections(StreamDatabaseParameters, out SqlConnection, out SqlConnection)

        //- validates the global parameters -
        private static void ValidateParameters(StreamDatabaseParameters parameters)
        #region //Privates.Implementations.ValidateParameters(StreamDatabaseParameters)
        #region //Privates.Implementations.ValidateParameters(StreamDatabaseParameters).Preconditions
        #endregion //Privates.Implementations.ValidateParameters(StreamDatabaseParameters).Preconditions
        #region //Privates.Implementations.ValidateParameters(StreamDatabaseParameters).Body
        {
            // Entity types must contain non-white-space text, but the file names only need to be
            // non-empty, so a file name made only of spaces passes this check. An empty Packages
            // collection also passes and simply streams nothing.
            if (parameters == null ||
                string.IsNullOrWhiteSpace(parameters.EntityTypeToStreamFrom) ||
                string.IsNullOrWhiteSpace(parameters.EntityTypeToStreamTo) ||
                parameters.Packages == null ||
                string.IsNullOrEmpty(parameters.SourceDatabaseFileName) ||
                string.IsNullOrEmpty(parameters.TargetDatabaseFileName))
            {
                throw new InvalidOperationException(
                    @"The StreamDatabaseParameters are invalid. Please check if the properties of the parameters are set, if the connection strings are valid and the entity types are known.");
            }
        }
        #endregion //Privates.Implementations.ValidateParameters(StreamDatabaseParameters).Body
        #region //Privates.Implementations.ValidateParameters(StreamDatabaseParameters).Postconditions
        #endregion //Privates.Implementations.ValidateParameters(StreamDatabaseParameters).Postconditions
        #endregion //Privates.Implementations.ValidateParameters(StreamDatabaseParameters)

        //- stream entities from one db to the other db -
        private static void StreamEntities(ProgressProxy progress, RuntimeConfiguration runtimeConfiguration, SqlConnection sourceConnection, SqlConnection targetConnection, ICollection<PackageDescription> packageDescriptions, string sourceEntityType, string targetEntityType)
        #region //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String)
        #region //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String).Preconditions
        #endregion //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String).Preconditions
        #region //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String).Body
        {
            // Runs the packages one after another with a single callback. A package that throws
            // ends the loop, so later packages are not copied, and nothing in this method undoes
            // the packages already copied.
            using (Tracer.TraceMethod())
            {
                Guard.ArgumentNotNull(sourceConnection, nameof(sourceConnection));
                Guard.ArgumentNotNull(targetConnection, nameof(targetConnection));
                Guard.ArgumentNotNull(packageDescriptions, nameof(packageDescriptions));

                // stream each package from the specified packages
                var packageCounter = 0f;
                // The count includes null entries, which are skipped below, so they still count in
                // the total shown in each message.
                var packageCount = packageDescriptions.Count;

                // These locals are captured by the callback, so each reassignment in the loop
                // changes what the next callback reports.
                float currentProgressWithoutRowPart = 0f;
                string currentProgressMessageTemplate = null;
                string currentProgressMessageTemplateWithRows = null;

                // Receives the running row count. Zero or less shows the plain package message,
                // and a positive count is formatted into the placeholder left in the row template.
                // The progress fraction stays the same while rows are copied; only the text
                // changes.
                Action<long> onRowsStreamedCallback = (rowCount) =>
                {
                    if (rowCount > 0)
                    {
                        var text = string.Format(CultureInfo.CurrentUICulture, currentProgressMessageTemplateWithRows, rowCount);

                        // progress is null-checked, so a null proxy turns every update into a
                        // no-op.
                        progress?.Advance(currentProgressWithoutRowPart, text);
                    }
                    else
                    {
                        progress?.Advance(currentProgressWithoutRowPart, currentProgressMessageTemplate);
                    }
                };

                // Packages are processed in the enumeration order of the collection.
                foreach (var packageDescription in packageDescriptions)
                {
                    // A null entry is skipped without advancing packageCounter, so it produces no
                    // message and no progress step.
                    if (packageDescription == null)
                    {
                        continue;
                    }

                    // packageCounter holds the number of packages started before this one, so the
                    // first package shows 0 as its index; with three packages the indices are 0, 1
                    // and 2 out of 3.
                    currentProgressMessageTemplate = string.Format(CultureInfo.CurrentUICulture, Resources.CopyProgressText, (int)packageCounter, packageCount, packageDescription.LogicalName);
                    // The literal text {0} is passed as the row-count argument, so the formatted
                    // result keeps a {0} placeholder that the callback fills with the row count
                    // later.
                    currentProgressMessageTemplateWithRows = string.Format(CultureInfo.CurrentUICulture, Resources.CopyProgressTextWithRows, (int)packageCounter, packageCount, packageDescription.LogicalName, "{0}");
                    // packageCounter is a float, so this is a fractional division taken before the
                    // increment. With 4 packages the shares are 0, 0.25, 0.5 and 0.75, and no
                    // package reports 1.0.
                    currentProgressWithoutRowPart = packageCounter++ / packageCount;

                    // calling back
                    onRowsStreamedCallback.Invoke(0);
                    
                    // The same callback is passed down and wired to the bulk copy's row
                    // notifications, so updates during the copy use the templates set above.
                    StreamEntity(onRowsStreamedCallback, runtimeConfiguration, sourceConnection, targetConnection, packageDescription, sourceEntityType, targetEntityType);

                    // The suffix is appended only after StreamEntity returns, which includes the
                    // case of an empty source table. The fraction is not recomputed, so the
                    // completed message keeps the package's starting share.
                    currentProgressMessageTemplate = currentProgressMessageTemplate + " - " + Resources.ProgressCompleteSuffix;

                    // mark it as complete
                    onRowsStreamedCallback.Invoke(0);
                }
            }
        }
        #endregion //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String).Body
        #region //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String).Postconditions
        #endregion //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String).Postconditions
        #endregion //Privates.Implementations.StreamEntities(ProgressProxy, RuntimeConfiguration, SqlConnection, SqlConnection, ICollection<PackageDescription>, String, String)

        //- stream entities of one package from one db to the other db of a specific client -
        private static void StreamEntity(Action<long> onRowsStreamedCallback, RuntimeConfiguration runtimeConfiguration, SqlConnection sourceConnection, SqlConnection targetConnection, PackageDescription packageDescription, string sourceEntityType, string targetEntityType)
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String)
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String).Preconditions
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String).Preconditions
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String).Body
        {
            // Checks the entity type names before looking them up: null, empty or white-space
            // names throw ArgumentOutOfRangeException. A package that lacks either entity throws
            // InvalidOperationException naming the package and the missing entity type.
            using (Tracer.TraceMethod())
            {
                Guard.ArgumentNotNull(sourceConnection, nameof(sourceConnection));
                Guard.ArgumentNotNull(targetConnection, nameof(targetConnection));
                Guard.ArgumentNotNull(packageDescription, nameof(packageDescription));

                if (string.IsNullOrWhiteSpace(sourceEntityType))
                {
                    throw new ArgumentOutOfRangeException(nameof(sourceEntityType), "The sourceEntityType parameters must not be TechnicalEntityType.Unknown");
                }

                if (string.IsNullOrWhiteSpace(targetEntityType))
                {
                    throw new ArgumentOutOfRangeException(nameof(targetEntityType), "The targetEntityType parameters must not be TechnicalEntityType.Unknown");
                }

                // getting database entities
                var sourceEntity = packageDescription.Entities.FindByEntityType(sourceEntityType);
                var targetEntity = packageDescription.Entities.FindByEntityType(targetEntityType);

                // The trace runs before the null checks and reads the entities through ?., so it
                // is written even when an entity is missing.
                if (Tracer.ShouldTrace())
                {
                    Tracer.Verbose(@"Streaming contents of entity ""{0}"" from ""{1}"".""{2}"" to ""{3}"".""{4}"".",
                        packageDescription.LogicalName,
                        sourceEntity?.Schema,
                        sourceEntity?.TableName,
                        targetEntity?.Schema,
                        targetEntity?.TableName);
                }

                // validating proper execution of FindBy*-Call
                if (sourceEntity == null)
                {
                    throw new InvalidOperationException($"No entity type for \"{sourceEntityType}\" found in package \"{packageDescription.LogicalName}\" (entity was supposed to be used as a source).");
                }
                if (targetEntity == null)
                {
                    throw new InvalidOperationException($"No entity type for \"{targetEntityType}\" found in package \"{packageDescription.LogicalName}\" (entity was supposed to be used as a target).");
                }

                // stream contents from source entity to target entity
                StreamEntity(onRowsStreamedCallback, runtimeConfiguration, sourceConnection, targetConnection, sourceEntity, targetEntity);
            }
        }
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String).Body
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String).Postconditions
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String).Postconditions
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, PackageDescription, String, String)

        //- stream from one database to another -
        private static void StreamEntity(Action<long> onRowsStreamedCallback, RuntimeConfiguration runtimeConfiguration, SqlConnection sourceConnection, SqlConnection targetConnection, DatabaseEntityDescription sourceEntity, DatabaseEntityDescription targetEntity)
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription)
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription).Preconditions
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription).Preconditions
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription).Body
        {
            // Reads the whole source table through one command and pipes the reader straight into
            // SqlBulkCopy, so the rows are never collected in memory here.
            using (Tracer.TraceMethod())
            {
                Guard.ArgumentNotNull(sourceConnection, nameof(sourceConnection));
                Guard.ArgumentNotNull(targetConnection, nameof(targetConnection));
                Guard.ArgumentNotNull(sourceEntity, nameof(sourceEntity));
                Guard.ArgumentNotNull(targetEntity, nameof(targetEntity));

                // The same generated names serve as the select target and as the bulk-copy
                // destination, and they appear in the error message below.
                var sourceDatabaseEntityName = DatabaseUtilities.GenerateDatabaseEntityName(sourceEntity);
                var targetDatabaseEntityName = DatabaseUtilities.GenerateDatabaseEntityName(targetEntity);

                var selectCommand = DatabaseUtilities.GenerateSelectCommand(sourceDatabaseEntityName);
                try
                {
                    // SequentialAccess makes the reader deliver column data in order as it
                    // arrives, which matches WriteToServer reading each row column by column;
                    // SingleResult limits the reader to the first result set.
                    using (var command = new SqlCommand(selectCommand, sourceConnection))
                    using (var reader = command.ExecuteReader(System.Data.CommandBehavior.SingleResult | System.Data.CommandBehavior.SequentialAccess))
                    {
                        // An empty source returns before any bulk copy is created, so the target
                        // is not touched and no row notification is raised; the caller still posts
                        // its completion message.
                        if (!reader.HasRows)
                        {
                            // no rows to stream
                            return;
                        }

                        // TableLock makes SQL Server take a bulk update lock on the target table
                        // for the length of the copy. When runtimeConfiguration is null, null is
                        // passed as the bulk settings.
                        using (var bulkCopy = DatabaseUtilities.CreateBulkCopy(runtimeConfiguration?.Bulk, targetConnection, SqlBulkCopyOptions.TableLock, null))
                        {
                            // Subscribed before WriteToServer so that notifications during the
                            // copy reach the progress callback; RowsCopied is the running total
                            // for this copy.
                            bulkCopy.SqlRowsCopied += (sender, args) => onRowsStreamedCallback?.Invoke(args.RowsCopied);
                            bulkCopy.DestinationTableName = targetDatabaseEntityName;
                            bulkCopy.WriteToServer(reader);

                            bulkCopy.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in the query or the copy, including those from ExecuteReader and
                    // WriteToServer, is rewrapped with both entity names and both database names,
                    // and the original is kept as the inner exception.
                    throw new InvalidOperationException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            @"Error while streaming the contents from entity ""{0}"" to ""{1}"". (source database name = ""{2}"", target database name = ""{3}"")",
                            sourceDatabaseEntityName,
                            targetDatabaseEntityName,
                            sourceConnection.Database,
                            targetConnection.Database),
                        ex);
                }
            }
        }
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription).Body
        #region //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription).Postconditions
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription).Postconditions
        #endregion //Privates.Implementations.StreamEntity(Action<long>, RuntimeConfiguration, SqlConnection, SqlConnection, DatabaseEntityDescription, DatabaseEntityDescription)
        #endregion //Implementations
        #endregion
    }
}
