/*
 * Runs a supplied action as a data provider in three steps. PreExecute builds the RequestContext
 * from the request mode in the repository's Parameter content, and DoExecute hands that context to
 * the action. PostExecute removes the types listed in TypesToRemoveFromRepository and stores the
 * ResultList, so the action works only through the context.
 */
using System;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Message;
using Torderel.Connect.Contracts.Parameters;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution;
using Torderel.Pws.Basis.IamHelper;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders
{
    internal sealed class ActionExecuter : DataProviderBase
    {
        private readonly Action<RequestContext> actionToExecute;

        public ActionExecuter(TorderelConnectBusinessSubject businessSubject, IPermissionService permissionService, Action<RequestContext> actionToExecute)
            : base(businessSubject, permissionService)
        {
            this.actionToExecute = actionToExecute;
        }

        protected override void PreExecute()
        {
            var apiRequestMode = BusinessSubject.Repository.GetSingularContent<Parameter>().RequestMode;
            var requestMode = GetRequestMode(apiRequestMode);
            // The context must exist before DoExecute, since the action receives it and
            // PostExecute reads its lists afterwards.
            RequestContext = new RequestContext(StimMetadata, ApiVersion, requestMode, null, CentralClientsList, HandleMessage);
        }

        protected override void DoExecute()
        {
            // A null action is skipped, and PostExecute then works with whatever the fresh context
            // holds.
            actionToExecute?.Invoke(RequestContext);
        }

        protected override void PostExecute()
        {
            CleanRepository(RequestContext.TypesToRemoveFromRepository);
            StoreResultsInRepository(RequestContext.ResultList);
        }
    }
}
