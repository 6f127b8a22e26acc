/*
 * Stand-in for the data-migration framework's managed provider component: gives the provider the
 * parameters that its work item holds in its state under the provider's key, until disposed.
 */
using System;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Pws.Basis.Dbm.Interface.DataSvc.BusinessProvider
{
    public class ManagedBusinessProviderComponent<TParameters> : IDisposable
        where TParameters : class
    {
        private readonly string workItemParameterStateKey;

        private WorkItem workItem;

        public ManagedBusinessProviderComponent(WorkItem workItem, string workItemParameterStateKey)
        {
            this.workItem = workItem;
            this.workItemParameterStateKey = workItemParameterStateKey;
        }

        public TParameters Parameters
        {
            get { return this.workItem?.State[this.workItemParameterStateKey] as TParameters; }
        }

        public void Dispose()
        {
            this.workItem = null;
        }
    }
}
