/*
 * Defines the hook points that each business-object extension can override during request
 * processing. Every hook does nothing by default, with three exceptions: OnSetProperty returns the
 * value unchanged, SortBatchList returns the list unchanged, and OnDataTransferObjectCreated adds
 * the object to the result list. A subclass must name its BusinessObjectType. It may also list
 * several BusinessObjectTypes, in which case registration keys the extension by each of those
 * types instead. BusinessObjectVersion is assigned at registration, not by the subclass.
 */
using System;
using System.Collections.Generic;

using Torderel.Framework.ServiceBus;
using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.Wrap.TL;
using Torderel.Pws.Lug.Wrap.DT;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	abstract class BusinessObjectExtensionBase
	{
		public abstract Type BusinessObjectType { get; }
		/// <summary>
		/// A null result makes GenericExtensionsCollection register the extension under
		/// BusinessObjectType alone. A non-null array registers it once per listed type, with one
		/// instance for each API version found among those types.
		/// </summary>
		public virtual Type[] BusinessObjectTypes { get { return null; } }
		/// <summary>
		/// GenericExtensionsCollection sets this from the type's ApiVersionAttribute, or to 1 when
		/// the attribute is absent.
		/// </summary>
		public int BusinessObjectVersion { get; set; }

		public virtual void OnCompleteValueDictionary(RequestContext requestContext)
		{
		}

		public virtual void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
		{
		}

		public virtual void OnCompleteBusinessHierarchy(RequestContext requestContext)
		{
		}

		public virtual object OnSetProperty(RequestContext requestContext, int propertyFieldId, object value)
		{
			return value;
		}

		/// <summary>
		/// Overrides that do not call this base method decide for themselves whether the object
		/// reaches the result list; leaving it out of ResultList drops it from the response.
		/// </summary>
		public virtual void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
		{
			requestContext.ResultList.Add(dataTransferObject);
		}

		public virtual void BeforeStoreBusinessObject(RequestContext requestContext)
		{
		}

		public virtual IEnumerable<Tuple<ServiceBusObject, int>> SortBatchList(BatchRequestContext batchRequestContext, IEnumerable<Tuple<ServiceBusObject, int>> indexedList)
		{
			return indexedList;
		}

		public virtual void BeforeProcessBatchListElement(BatchRequestContext batchRequestContext, ServiceBusObject batchListElement)
		{
		}

		public virtual void OnBatchListElementException(BatchRequestContext batchRequestContext, ServiceBusObject batchListElement, Contracts.Exceptions.LugException exception)
		{
		}

		public virtual void BeforeBuildUpPrimaryBusinessHierarchyForBatchListElement(BatchRequestContext batchRequestContext, RequestContext batchListElementRequestContext)
		{
		}

		public virtual void AfterBuildUpPrimaryBusinessHierarchyForBatchListElement(BatchRequestContext batchRequestContext, RequestContext batchListElementRequestContext)
		{
		}

		/// <summary>
		/// Applies only to update requests. It reads the FilterId of this extension's type and of
		/// Employee from the context graph and throws a ConceptualException if either is missing or
		/// if they differ.
		/// </summary>
		protected void CompareIdFromBodyWithEmployeeId(RequestContext requestContext)
		{
			if ((requestContext.RequestMode & RequestModes.Update) == 0)
			{
				return;
			}

			var idFromBody = requestContext.ContextGraph.GetElementByType(BusinessObjectType)?.FilterId;
			if (idFromBody == null)
			{
				throw new Contracts.Exceptions.ConceptualException(
					Contracts.GeneralConstants.Messages.MandatoryFieldIsMissing("id"));
			}

			var employeeId = requestContext.ContextGraph.GetElementByType(typeof(Contracts.Business.Employee))?.FilterId;
			if (employeeId == null)
			{
				throw new Contracts.Exceptions.ConceptualException(
					Contracts.GeneralConstants.Messages.MandatoryFieldIsMissing("id"));
			}

			// Leading zeros are ignored before the ordinal comparison, so "000123" and "123"
			// match, but "123" and "0124" do not.
			if (string.CompareOrdinal(idFromBody.TrimStart('0'), employeeId.TrimStart('0')) != 0)
			{
				throw new Contracts.Exceptions.ConceptualException(Contracts.GeneralConstants.Messages.IdMismatch(typeof(Contracts.Business.Employee).Name, BusinessObjectType.Name, employeeId, idFromBody));
			}
		}
	}
}
