/*
 * Builds the API version 1 batch result by copying every collected result object into the
 * BatchList array of a newly created batch object. Messages raised during a batch get the
 * element's 1-based position as a prefix, but are not kept per element.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

using Torderel.Connect.Contracts.Message;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal class ApiVersion1DataProviderExtension : DataProviderExtensionBase
    {
        public override int[] ApiVersions
        {
            get { return new[] {1}; }
        }

        public override ProcessMessage OnCreateMessage(RequestContext requestContext, ProcessMessage message)
        {
            var batchRequestContext = requestContext[GenericKeyConstants.BatchRequestContext] as BatchRequestContext;

            // A negative BatchObjectIndex leaves the message as created; index 0 turns "text" into
            // "[#1] text".
            if ((batchRequestContext != null) && (batchRequestContext.BatchObjectIndex >= 0))
            {
                message.Description = string.Format(CultureInfo.InvariantCulture, "[#{0}] {1}",
                    batchRequestContext.BatchObjectIndex + 1, message.Description);
            }

            return base.OnCreateMessage(requestContext, message);
        }

        public override Connect.Contracts.ServiceBusObject CreateBatchResult(RequestContext requestContext, Type batchObjectType)
        {
            // No batch context is needed here, and every check below throws TechnicalException
            // rather than returning null.
            if (batchObjectType == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidBatchObjectType);
            }

            // Activator needs a public parameterless constructor, and an instance not derived from
            // BatchObjectBase is rejected.
            var batchResult = Activator.CreateInstance(batchObjectType) as BatchObjectBase;
            if (batchResult == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidBatchObjectType);
            }

            var propertyInfo = batchResult.GetType().GetProperty(nameof(BatchObjectBase.BatchList));
            if (propertyInfo == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidBatchList);
            }

            // BatchList must be an array property, since the results are copied into a freshly
            // sized array of its element type.
            if (!propertyInfo.PropertyType.IsArray)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidBatchList);
            }

            var resultList = requestContext.ResultList.ToArray();
            // Example: a BatchList of type Employee[] and three results give an Employee[3]. An
            // object that does not fit the element type makes Array.Copy throw.
            var batchList = Array.CreateInstance(propertyInfo.PropertyType.GetElementType(), resultList.Length);
            Array.Copy(resultList, batchList, resultList.Length);
            propertyInfo.SetValue(batchResult, batchList);
            batchResult.Id = "1";

            return batchResult;
        }
    }
}
