/*
 * Defines the write step: Execute runs a new DataWriter built from this step and
 * PermissionService, with false as the third argument. GenericWriteAllowCreate is the same class
 * except that it passes true.
 */
using System;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Basis.IamHelper;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects
{
    [BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.GenericWrite"), CLSCompliant(false)]
    public sealed class GenericWrite : TorderelConnectBusinessSubject
    {

        [ServiceDependency]
        public IPermissionService PermissionService
        {
            get;
            set;
        }


        public override void Execute()
        {
            // The false flag is the only thing that sets this step apart from
            // GenericWriteAllowCreate, so the two must keep the same arguments otherwise.
            new DataWriter(this, PermissionService, false).Execute();
        }


        public override void Rollback()
        {
        }
        
    }
}
