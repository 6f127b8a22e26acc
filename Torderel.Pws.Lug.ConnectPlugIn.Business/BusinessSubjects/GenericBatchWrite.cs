/*
 * Defines the batch-write step: Execute creates a new BatchDataWriter on every run, handing it
 * this step and whatever PermissionService currently holds, and then runs it. The step itself
 * keeps no other state between runs.
 */
using System;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceModel;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Basis.IamHelper;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects
{

	[BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.GenericBatchWrite"),CLSCompliant(false)]
	public sealed class GenericBatchWrite : TorderelConnectBusinessSubject
	{

		[ServiceDependency]
		public IPermissionService PermissionService
		{
			get;
			set;
		}


		public override void Execute()
		{
			// Because a fresh writer is built on each call, nothing from an earlier batch carries
			// over into the next one.
			new BatchDataWriter(this, PermissionService).Execute();
		}


		public override void Rollback()
		{
		}

	}


}
