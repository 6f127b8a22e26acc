/*
 * Translates hourly-wage source ids between the API and the internal form. OnCompleteContextGraph
 * converts the API id in the context graph to the internal value through EnumConversion. On read
 * requests, OnCompleteValueDictionary rejects any HourlyWageSource value that has no API text in
 * the conversion table. OnDataTransferObjectCreated keeps only objects whose Id is one of those
 * API texts.
 */
using System;
using System.Linq;
using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Framework.ServiceBus;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	sealed class HourlyWageExtension : BusinessObjectExtensionBase
	{
		public override Type BusinessObjectType => typeof(HourlyWage);

		public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
		{
			var apiFilterId = requestContext.ContextGraph.GetElementByType(typeof(HourlyWage)).FilterId;
			// With no id filter there is nothing to convert, and the context graph is left
			// unchanged.
			if (string.IsNullOrEmpty(apiFilterId))
			{
				return;
			}

			apiFilterId = EnumConversion.ConvToPws(apiFilterId, (int)FieldIdentifier.HourlyWageSource);

			var newElement = new ContextGraphElement(this.BusinessObjectType, apiFilterId);

			requestContext.ContextGraph.ReplaceElementByType(this.BusinessObjectType, newElement);
		}

		public override void OnCompleteValueDictionary(RequestContext requestContext)
		{
			if ((requestContext.RequestMode & RequestModes.Read) == 0)
			{
				return;
			}

			// If the field is absent, newId stays null, and the check below then throws unless
			// some entry has a null ApiText.
			requestContext.ValueDictionary.TryGetValue((int)FieldIdentifier.HourlyWageSource, out var newId);

			if (!EnumConversion.ConversionPwsToApi.TryGetValue((int)FieldIdentifier.HourlyWageSource, out var conversionElements))
			{
				throw new ConceptualException(Contracts.GeneralConstants.Messages.IdNotValid);
			}

			// An empty conversion list makes All return true, so every value is rejected.
			if (conversionElements.All(conversionElement => conversionElement.ApiText != (string)newId))
			{
				throw new ConceptualException(Contracts.GeneralConstants.Messages.IdNotValid);
			}
		}

		public override void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
		{
			if (!EnumConversion.ConversionPwsToApi.TryGetValue((int)FieldIdentifier.HourlyWageSource, out var conversionElements))
			{
				throw new ConceptualException(Contracts.GeneralConstants.Messages.IdNotValid);
			}

			// Objects whose Id has no matching API text are silently left out of the results.
			if (conversionElements.Any(conversionElement => conversionElement.ApiText == dataTransferObject.Id))
			{
				requestContext.ResultList.Add(dataTransferObject);
			}
		}
	}
}
