/*
 * Handles a GET request. PreExecute builds a RequestContext with an optional reference date taken
 * from a custom parameter and fills its context graph from the operation context. DoExecute builds
 * the business object hierarchy, then walks the resource element's PersAgg rows with SelectNext
 * and creates one data transfer object per row. PostExecute removes the gathered types from the
 * repository, then stores the request's result list there.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders
{
    using System.Linq;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Parameters;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
    using Torderel.Pws.Basis.IamHelper;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
    using Torderel.Pws.Lug.Wrap.CIEL;

    /// <summary>
    ///   Provides TORDEREL Connect 3G API for GET requests.
    /// </summary>
    internal sealed class DataReader : DataProviderBase
    {
        public DataReader(TorderelConnectBusinessSubject businessSubject, IPermissionService permissionService)
            : base(businessSubject, permissionService)
        {
        }

        /// <summary>
        ///   Does some validation and initializes the <see cref="DataProviderBase.RequestContext" />. Also, fills its context graph
        ///   and extracts the request mode and reference date. Afterwards, <see cref="ProviderExtensions.OnCompleteContextGraph" />
        ///   is
        ///   called for every element in the context graph.
        /// </summary>
        protected override void PreExecute()
        {
            TorderelConnectOperation operation = this.BusinessSubject.Repository.GetSingularContent<TorderelConnectOperation>();
            RequestModes requestMode = GetRequestMode(this.BusinessSubject.Repository.GetSingularContent<Parameter>().RequestMode);
            // Nullable: a missing custom date parameter gives null, and the RequestContext is
            // created without a reference date.
            Date? referenceDate = this.BusinessSubject.Repository.GetSingularContent<Parameter>().CustomParameters.ContainsKey("reference-date") ? this.GetDateFromCustomParameter() : (Date?)null;

            this.RequestContext = new RequestContext(
                                      StimMetadata,
                                      this.ApiVersion,
                                      requestMode,
                                      referenceDate,
                                      this.CentralClientsList,
                                      this.HandleMessage);
            this.RequestContext.ContextGraph.FillContextGraph(operation.Context);

            // Same snapshot iteration as in the deleter: extensions receive each context graph
            // type together with the repository.
            foreach (var element in this.RequestContext.ContextGraph.ToList())
            {
                this.RequestContext.ExtensionsFacade.OnCompleteContextGraph(element.DataType, this.BusinessSubject.Repository);
            }
        }

        /// <summary>
        ///   Initializes the <see cref="RequestContext.BusinessObjectHierarchy" /> and builds up the objects. Afterwards,
        ///   gathers the types to remove from the repository. Finally, call <see cref="CollectAndStoreResults" />.
        /// </summary>
        protected override void DoExecute()
        {
            this.RequestContext.BusinessObjectHierarchy.InitPrimaryBusinessObjectHierarchy();
            this.RequestContext.BusinessObjectHierarchy.BuildUpPrimaryBusinessObjectHierarchy();

            // Gathered before results are collected, unlike the deleter, which gathers after its
            // deletions.
            this.RequestContext.GatherTypesToRemoveFromRepository();

            this.CollectAndStoreResults();
        }

        /// <summary>
        ///   Removes all <see cref="ICollection{Contract}" /> of the
        ///   <see cref="RequestContext.TypesToRemoveFromRepository" /> from the repository.
        /// </summary>
        protected override void PostExecute()
        {
            this.CleanRepository(this.RequestContext.TypesToRemoveFromRepository);

            // Runs after CleanRepository, so removing the gathered types cannot take away the
            // results just stored.
            this.StoreResultsInRepository(this.RequestContext.ResultList);
        }

        /// <summary>
        ///   Collects the results of the GET operation by iterating over all instances of the
        ///   <see cref="RESTResourceFailBase" /> data type, which was used to traverse the PersAgg (using the
        ///   <see cref="CDLCIEL_MainService.SelectNext(int)" /> CIEL API method) during gathering the filter definition in the
        ///   <see cref="ContextGraph" />. This <see cref="RESTResourceFailBase" /> data type and its parent object are queried in
        ///   the CLevel by calling the <see cref="CDLCIEL_RESTResourceFailBase.CanQueryTree(OMDataType)" /> and
        ///   <see cref="CDLCIEL_RESTResourceFailBase.SelectFirstRowWithCheck()" /> CIEL API methods. Afterwards, the filter
        ///   definition is gathered, a corresponding DataTransferObject is created and handled accordingly (see
        ///   <see cref="DataProviderBase.CreateDataTransferObject" /> for the handling of sub-objects). At last, the
        ///   results of each iteration are gathered within hierarchically ordered collections.
        /// </summary>
        private void CollectAndStoreResults()
        {
            BusinessObjectHierarchyElement element = this.RequestContext.BusinessObjectHierarchy.GetRestResourceElement();
            // Called once before the loop, not once per row.
            this.RequestContext.ExtensionsFacade.BeforeStoreBusinessObject(element.DataType);

            int resultCode;
            // Always creates at least one object, because the loop body runs before the first
            // SelectNext.
            do
            {
                // Sub-object lists are recreated for every row, so each data transfer object
                // collects only the children of its own row.
                this.RequestContext.BusinessObjectHierarchy.CreateSubBusinessHierarchyObjectLists();

                ServiceBusObject result = CreateDataTransferObject(this.RequestContext);
                this.RequestContext.ExtensionsFacade.OnDataTransferObjectCreated(element.DataType, result);

                // Advances the handle to the next matching row; any result other than
                // WRAP_CIEL_OK, for example when no rows are left, ends the loop.
                resultCode = this.RequestContext.CielMainService.SelectNext(element.PersAggHandle);
            }
            while (resultCode == CIELDefines.WRAP_CIEL_OK);
        }
    }
}
