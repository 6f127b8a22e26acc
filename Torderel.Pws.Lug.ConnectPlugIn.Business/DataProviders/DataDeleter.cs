/*
 * Handles a DELETE request. PreExecute builds a RequestContext without a reference date and fills
 * its context graph from the operation context. DoExecute builds the business object hierarchy,
 * deletes the PersAgg rows of the resource element inside one OM transaction, and then gathers the
 * types that PostExecute removes from the repository. Any unsuccessful delete raises a
 * ConceptualException and stops the request.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders
{
    using System.Linq;
    using Torderel.Connect.Contracts.Parameters;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
    using Torderel.Pws.Basis.IamHelper;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
    using Torderel.Pws.Lug.Wrap.CIEL;
    using Torderel.Pws.Lug.Wrap.OM;

    /// <summary>
    ///   Provides TORDEREL Connect 3G API for DELETE requests.
    /// </summary>
    internal sealed class DataDeleter : DataProviderBase
    {
        /// <summary>
        ///   Initializes a new instance of the <see cref="DataDeleter" /> class.
        /// </summary>
        /// <param name="businessSubject"> The TORDEREL Connect business subject. </param>
        /// <param name="permissionService"> The permission service that is called to perform a permission check. </param>
        public DataDeleter(TorderelConnectBusinessSubject businessSubject, IPermissionService permissionService)
            : base(businessSubject, permissionService)
        {
        }

        /// <summary>
        ///   Does some validation and initializes the <see cref="DataProviderBase.RequestContext" />. Also, fills its context graph
        ///   and extracts the request mode. Afterwards, <see cref="ProviderExtensions.OnCompleteContextGraph" /> is called for
        ///   every element in the context graph.
        /// </summary>
        protected override void PreExecute()
        {
            TorderelConnectOperation operation = this.BusinessSubject.Repository.GetSingularContent<TorderelConnectOperation>();
            RequestModes requestMode = GetRequestMode(this.BusinessSubject.Repository.GetSingularContent<Parameter>().RequestMode);
            // Deletion takes no reference date, which is why the RequestContext below receives
            // null in its place.
            this.EnsureReferenceDateNotSet();

            this.RequestContext = new RequestContext(
                                      StimMetadata,
                                      this.ApiVersion,
                                      requestMode,
                                      null,
                                      this.CentralClientsList,
                                      this.HandleMessage);
            // The graph is derived from the operation's context object, which holds the filter
            // identifying what to delete.
            this.RequestContext.ContextGraph.FillContextGraph(operation.Context);

            // ToList iterates over a copy, so the loop is not tied to the live graph while the
            // extension hooks run.
            foreach (var element in this.RequestContext.ContextGraph.ToList())
            {
                this.RequestContext.ExtensionsFacade.OnCompleteContextGraph(element.DataType, this.BusinessSubject.Repository);
            }
        }

        /// <summary>
        ///   Initializes the <see cref="RequestContext.BusinessObjectHierarchy" /> and builds up the objects. Afterwards,
        ///   <see cref="ProviderExtensions.OnCompleteBusinessHierarchy" /> is called for every element in the business hierarchy.
        ///   Finally, call the method
        ///   <see cref="DataDeleter.DeletePersAgg" />.
        /// </summary>
        protected override void DoExecute()
        {
            // Init must come before BuildUp; the build positions the PersAgg handles that
            // DeletePersAgg then walks.
            this.RequestContext.BusinessObjectHierarchy.InitPrimaryBusinessObjectHierarchy();
            this.RequestContext.BusinessObjectHierarchy.BuildUpPrimaryBusinessObjectHierarchy();

            foreach (var element in this.RequestContext.BusinessObjectHierarchy)
            {
                this.RequestContext.ExtensionsFacade.OnCompleteBusinessHierarchy(element.DataType);
            }

            // Runs after the OnCompleteBusinessHierarchy hooks, so extensions see the full
            // hierarchy before anything is deleted.
            DeletePersAgg(this.RequestContext);

            // Gathered after the delete, so PostExecute cleans up every type this request touched.
            this.RequestContext.GatherTypesToRemoveFromRepository();
        }

        /// <summary>
        ///   Removes all <see cref="ICollection{Contract}" /> of the
        ///   <see cref="RequestContext.TypesToRemoveFromRepository" /> from the repository.
        /// </summary>
        protected override void PostExecute()
        {
            this.CleanRepository(this.RequestContext.TypesToRemoveFromRepository);
        }

        /// <summary>
        ///   Deletes the PersAgg's identified through the handles stored in the
        ///   <see cref="BusinessObjectHierarchyElement.PersAggHandle" /> property of each
        ///   <see cref="BusinessObjectHierarchyElement" /> in the
        ///   <see cref="RequestContext.BusinessObjectHierarchy" /> hierarchy by calling the
        ///   <see cref="CDLCIEL_MainService.Delete(int)" /> CIEL API method. The PersAgg are deleted beginning at the GUI instance
        ///   side since <see cref="BusinessObjectHierarchy" /> has been ordered beginning at the end of the tree.
        /// </summary>
        /// <param name="requestContext"> CIEL context used during the current TORDEREL Connect 3G request. </param>
        /// <exception cref="ConceptualException"> If a PersAgg could not be deleted successfully. </exception>
        private static void DeletePersAgg(RequestContext requestContext)
        {
            BusinessObjectHierarchyElement element = requestContext.BusinessObjectHierarchy.GetRestResourceElement();

            // All deletions of one request share one transaction, and EndTransaction runs only if
            // every Delete succeeded. A thrown exception skips it, but the using block still
            // disposes the transaction.
            using (OMTransaction transaction = OMTransaction.CreateInstance())
            {
                transaction.BeginTransaction();
                int resultCode;
                // A do-while always attempts one Delete, so the handle must already point at a
                // selected row when the loop starts.
                do
                {
                    resultCode = requestContext.CielMainService.Delete(element.PersAggHandle);
                    if (resultCode != CIELDefines.WRAP_CIEL_OK)
                    {
                        throw new ConceptualException(GeneralConstants.Messages.DeleteUnsuccessful);
                    }

                    // Moves the handle to the next matching row; the first result that is not OK
                    // ends the loop. For example, three matching rows give Delete, OK, Delete, OK,
                    // Delete, then a non-OK result that exits.
                    resultCode = requestContext.CielMainService.SelectNext(element.PersAggHandle);
                }
                while (resultCode == CIELDefines.WRAP_CIEL_OK);

                transaction.EndTransaction();
            }
        }
    }
}
