/*
 * Defines the delete step: Execute creates a new DataDeleter from this step and the current
 * PermissionService value and runs it. The step keeps no state of its own, so separate runs are
 * independent of each other.
 */
using System;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
using Torderel.Pws.Basis.IamHelper;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects
{
	[BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.GenericDelete"),CLSCompliant(false)]
	public sealed class GenericDelete : TorderelConnectBusinessSubject
	{

		[ServiceDependency]
		public IPermissionService PermissionService
		{
			get;
			set;
		}

		public override void Execute()
		{
			new DataDeleter(this, PermissionService).Execute();
		}


		public override void Rollback()
		{

		}
	}


}
