/*
 * Defines the read step: each Execute creates a new DataReader from this step and its
 * PermissionService and runs it. The step has no state of its own.
 */
using System;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
using Torderel.Pws.Basis.IamHelper;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects
{
	[BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.GenericRead"),CLSCompliant(false)]
	public sealed class GenericRead : TorderelConnectBusinessSubject
	{

		[ServiceDependency]
		public IPermissionService PermissionService
		{
			get;
			set;
		}

		public override void Execute()
		{
			// The namespace has to be written out because this file has no using directive for
			// DataProviders.
			new DataProviders.DataReader(this, PermissionService).Execute();
		}


		public override void Rollback()
		{

		}
	}


}
