/*
 * Defines the write step that passes true as the DataWriter's third argument. Apart from that flag
 * it matches GenericWrite: each Execute builds a new writer from this step and PermissionService
 * and runs it.
 */
using System;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Basis.IamHelper;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects
{
    [BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.GenericWriteAllowCreate"), CLSCompliant(false)]
    public sealed class GenericWriteAllowCreate : TorderelConnectBusinessSubject
    {
    
        [ServiceDependency]
        public IPermissionService PermissionService
        {
            get;
            set;
        }


        public override void Execute()
        {
            // The true flag is the only thing that sets this step apart from GenericWrite.
            new DataWriter(this, PermissionService, true).Execute();
        }


        public override void Rollback()
        {
        }
        
    }
}
