/*
 * Runs a batch POST: one request carries a list of records, and each record is pushed through the
 * inherited single-record write pipeline in turn. PreExecute reads the list from the batch object
 * by reflection and removes the batch types from the repository. DoExecute then, for each element
 * in the order the extensions choose, makes it the operation context and stores it in the
 * repository. It runs the base PreExecute/DoExecute, records any LugException and removes the
 * element again. RequestContextInitialized links the shared request context to
 * batchRequestContext, whose BatchObjectIndex tells the result list which element is current, and
 * PostExecute stores the combined batch result.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders
{
    using System;
    using System.Linq;
    using System.Reflection;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
    using Torderel.Pws.Basis.IamHelper;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
    using Torderel.Pws.Lug.Wrap.CIEL;
    using Torderel.Pws.Lug.Wrap.OM;

    /// <summary>
    ///   Provides TORDEREL Connect 3G batch API for POST requests.
    /// </summary>
    internal sealed class BatchDataWriter : DataWriter
    {
        /// <summary>
        /// Shared with the per-element pipeline through RequestContext[GenericKeyConstants.BatchRequestContext];
        /// holds the current element index and the batch size.
        /// </summary>
        private BatchRequestContext batchRequestContext;

        /// <summary>
        /// Elements read from the batch object's BatchList property in PreExecute; DoExecute fails
        /// with a TechnicalException while this is still null.
        /// </summary>
        private ServiceBusObject[] batchList;

        /// <summary>
        /// Runtime type of the batch object, passed to every batch extension hook so it can pick
        /// the handling that fits the concrete batch type.
        /// </summary>
        private Type batchObjectType;

        /// <summary>
        ///   Initializes a new instance of the <see cref="BatchDataWriter" /> class.
        /// </summary>
        /// <param name="businessSubject"> The TORDEREL Connect business subject. </param>
        /// <param name="permissionService"> The permission service that is called to perform a permission check. </param>
        public BatchDataWriter(TorderelConnectBusinessSubject businessSubject, IPermissionService permissionService)
            : base(businessSubject, permissionService, false)
        {
        }

        /// <summary>
        ///   Does some validation. Also, removes the data type <see cref="BatchObjectBase" /> and the data type of the batch list
        ///   element from the repository.
        /// </summary>
        protected override void PreExecute()
        {
            // -1 means no element is being processed; DoExecute sets it back to -1 after the loop.
            this.batchRequestContext = new BatchRequestContext { BatchObjectIndex = -1 };

            // A request that omits BatchList is a caller error, so it raises a ConceptualException
            // rather than a TechnicalException.
            if (!this.PropertiesToWriteContainer.PropertiesToWrite.Contains(nameof(BatchObjectBase.BatchList)))
            {
                throw new ConceptualException(GeneralConstants.Messages.MissingField(nameof(BatchObjectBase.BatchList)));
            }

            BatchObjectBase batchObject = this.BusinessSubject.Repository.GetSingularContent<BatchObjectBase>();
            this.batchObjectType = batchObject.GetType();

            // Read by reflection because BatchList is declared on the concrete batch type, not on
            // BatchObjectBase.
            PropertyInfo batchListPropertyInfo = this.batchObjectType.GetProperty(nameof(BatchObjectBase.BatchList));
            if (batchListPropertyInfo == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.MissingField(nameof(BatchObjectBase.BatchList)));
            }

            // 'as' gives null both for a null value and for a value that is not a ServiceBusObject
            // array, and both cases throw below.
            this.batchList = batchListPropertyInfo.GetValue(batchObject) as ServiceBusObject[];
            if (this.batchList == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.MissingField(nameof(BatchObjectBase.BatchList)));
            }

            // Removes both the batch type and its element type, so the base pipeline run for each
            // element does not find the whole batch in the repository.
            this.CleanRepository(new[] { this.batchObjectType, batchListPropertyInfo.PropertyType.GetElementType() });
            // Stored for the final check in DoExecute, where an empty batch counts as success.
            this.batchRequestContext.BatchListSize = this.batchList.Length;
        }

        /// <summary>
        ///   Iterates over all elements of the batch list and handles each element as a data record of a POST operation.
        /// </summary>
        /// <exception cref="TechnicalException"> If the batch list is not set. </exception>
        protected override void DoExecute()
        {
            if (this.batchList == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.MissingField(nameof(BatchObjectBase.BatchList)));
            }

            // Pairs each element with its original position before sorting, so BatchObjectIndex
            // can still report that position. For example, if the sort returns [c, a, b] from [a,
            // b, c], processing c sets the index to 2.
            var batchListWithIndexes = this.batchList.Select((item, index) => new Tuple<ServiceBusObject, int>(item, index));
            var sortedBatchListWithIndexes = this.batchRequestContext.ExtensionsFacade.SortBatchList(this.batchObjectType, batchListWithIndexes);

            TorderelConnectOperation torderelConnectOperation = this.BusinessSubject.Repository.GetSingularContent<TorderelConnectOperation>();
            ServiceBusObject originalContext = torderelConnectOperation.Context;

            foreach (Tuple<ServiceBusObject, int> tuple in sortedBatchListWithIndexes)
            {
                // Each element gets the same parent as the original operation context, because it
                // replaces that context for its own run.
                tuple.Item1.Parent = originalContext.Parent;

                torderelConnectOperation.Context = tuple.Item1;
                this.BusinessSubject.Repository.Store(tuple.Item1);
                this.PropertiesToWriteContainer.SetPropertiesToWrite(tuple.Item1);
                // From here on the result-list indexer set in RequestContextInitialized reads this
                // original position.
                this.batchRequestContext.BatchObjectIndex = tuple.Item2;

                this.batchRequestContext.ExtensionsFacade.BeforeProcessBatchListElement(this.batchObjectType, tuple.Item1);
                try
                {
                    // Calls the base single-record steps directly, not this class's overrides, so
                    // each element runs the plain write pipeline.
                    base.PreExecute();
                    base.DoExecute();
                }
                catch (LugException exception)
                {
                    this.HandleError(exception);

                    // The CIEL service used by the failed element is disposed and replaced, so the
                    // next element starts on a new instance.
                    if (this.RequestContext?.CielMainService != null)
                    {
                        this.RequestContext.CielMainService.Dispose();
                        this.RequestContext.CielMainService = CDLCIEL_MainService.CreateInstance();
                    }

                    this.batchRequestContext.ExtensionsFacade.OnBatchListElementException(this.batchObjectType, tuple.Item1, exception);
                }

                this.BusinessSubject.Repository.Remove(tuple.Item1);
            }

            // Restores the batch object as the operation context once every element has been
            // handled.
            torderelConnectOperation.Context = originalContext;
            this.batchRequestContext.BatchObjectIndex = -1;

            // The batch succeeds if at least one result was recorded or the list was empty. For
            // example, three elements that all fail with no results throw; zero elements succeed.
            if ((this.RequestContext?.ResultList.Count ?? 0) > 0 || this.batchRequestContext.BatchListSize == 0)
            {
                this.CurrentRequest.SetProcessing();
            }
            else
            {
                throw new ConceptualException(GeneralConstants.Messages.BatchRequestNotSuccessful);
            }
        }

        /// <summary>
        ///   Calls <see cref="BatchRequestExtensions.CreateBatchResult" /> to create an instance of the data transfer object for
        ///   the batch list result. The instance for this data transfer object is then stored in the repository.
        /// </summary>
        protected override void PostExecute()
        {
            // If RequestContext is null, the whole chain returns null and nothing is stored.
            ServiceBusObject batchResult = this.RequestContext?.ExtensionsFacade.CreateBatchResult(this.batchObjectType);
            if (batchResult != null)
            {
                this.BusinessSubject.Repository.Store(batchResult);
            }
        }

        /// <summary>
        ///   Sets the <see cref="BatchRequestContext" /> as a key value pair on the <see cref="RequestContext" />. Also, sets the
        ///   indexer for the result list.
        /// </summary>
        protected override void RequestContextInitialized()
        {
            this.RequestContext[GenericExtensions.GenericKeyConstants.BatchRequestContext] = this.batchRequestContext;
            // The lambda reads the field each time it runs, so results go to whichever element
            // DoExecute is processing at that moment.
            this.RequestContext.ResultList.SetIndexer(() => this.batchRequestContext.BatchObjectIndex);
        }

        /// <summary>
        ///   Calls
        ///   <see cref="BatchRequestExtensions.BeforeBuildUpPrimaryBusinessHierarchyForBatchListElement" />
        ///   to additionally call <see cref="ProviderExtensions.BeforeBuildUpPrimaryBusinessHierarchy" />.
        /// </summary>
        protected override void BeforeBuildUpPrimaryBusinessHierarchy()
        {
            // Forwards to the batch-specific hook with the batch type, so extensions can tell a
            // batch element apart from a single request.
            this.batchRequestContext.ExtensionsFacade.BeforeBuildUpPrimaryBusinessHierarchyForBatchListElement(
                this.batchObjectType,
                this.RequestContext);
        }

        /// <summary>
        ///   Calls <see cref="BatchRequestExtensions.AfterBuildUpPrimaryBusinessHierarchyForBatchListElement" /> to additionally
        ///   call <see cref="ProviderExtensions.AfterBuildUpPrimaryBusinessHierarchy" />.
        /// </summary>
        protected override void AfterBuildUpPrimaryBusinessHierarchy()
        {
            // Same forwarding as the Before hook, run after the hierarchy for the current element
            // is built.
            this.batchRequestContext.ExtensionsFacade.AfterBuildUpPrimaryBusinessHierarchyForBatchListElement(
                this.batchObjectType,
                this.RequestContext);
        }
    }
}
