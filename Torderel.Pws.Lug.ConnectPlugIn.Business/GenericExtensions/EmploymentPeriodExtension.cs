/*
 * Shortens EmploymentPeriod ids before they are returned and drops every other object type from
 * the results.
 */
using System;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Framework.ServiceBus;
using Torderel.Connect.Contracts;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	sealed class EmploymentPeriodExtension : BusinessObjectExtensionBase
	{
		public override Type BusinessObjectType => typeof(EmploymentPeriod);

		public override void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
		{
			var employment = dataTransferObject as EmploymentPeriod;
			if (employment == null)
			{
				return;
			}

			// Keeps only the last 12 characters and strips their leading zeros, so an id ending in
			// "000000000042" becomes "42". The id must have at least 12 characters, otherwise
			// Substring throws.
			if (employment.Id != null)
			{
				employment.Id = employment.Id.Substring(employment.Id.Length - 12, 12).TrimStart('0');
			}

			requestContext.ResultList.Add(dataTransferObject);
		}
	}
}
