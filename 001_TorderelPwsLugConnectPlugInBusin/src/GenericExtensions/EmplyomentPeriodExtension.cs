using System;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Framework.ServiceBus;
using Torderel.Connect.Contracts;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	sealed class EmplyomentPeriodExtension : BusinessObjectExtensionBase
	{
		public override Type BusinessObjectType => typeof(EmploymentPeriod);

		public override void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
		{
			var emploment = dataTransferObject as EmploymentPeriod;
			if (emploment == null)
			{
				return;
			}

			if (emploment.Id != null)
			{
				emploment.Id = emploment.Id.Substring(emploment.Id.Length - 12, 12).TrimStart('0');
			}

			requestContext.ResultList.Add(dataTransferObject);
		}
	}
}
