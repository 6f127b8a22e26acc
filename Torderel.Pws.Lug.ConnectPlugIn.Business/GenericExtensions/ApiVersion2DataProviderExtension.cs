/*
 * Builds the API version 2 batch outcome. While a batch runs, each message is stored on the shared
 * BatchRequestContext and prefixed with the element's 1-based position. Afterwards,
 * CreateBatchResult walks every batch position and files it as a succeeded or failed resource.
 * Both methods find the batch through the "BatchRequestContext" entry of the request context, so
 * outside a batch they leave messages untouched and return no result.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Torderel.Connect.Contracts.Message;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal class ApiVersion2DataProviderExtension : DataProviderExtensionBase
    {
        public override int[] ApiVersions
        {
            get { return new[] {2}; }
        }

        public override ProcessMessage OnCreateMessage(RequestContext requestContext, ProcessMessage message)
        {
            var batchRequestContext = requestContext[GenericKeyConstants.BatchRequestContext] as BatchRequestContext;

            // A negative BatchObjectIndex means no element is current, so the message is neither
            // stored nor prefixed.
            if ((batchRequestContext != null) && (batchRequestContext.BatchObjectIndex >= 0))
            {
                // The per-index message lists that CreateBatchResult reads later are kept on this
                // same BatchRequestContext.
                batchRequestContext.AddMessageForBatchListElement(message);
                // The position is shown 1-based: index 2 turns "text" into "[#3] text".
                message.Description = string.Format(CultureInfo.InvariantCulture, "[#{0}] {1}",
                    batchRequestContext.BatchObjectIndex + 1, message.Description);
            }

            return base.OnCreateMessage(requestContext, message);
        }

        public override Connect.Contracts.ServiceBusObject CreateBatchResult(RequestContext requestContext, Type batchObjectType)
        {
            var batchRequestContext = requestContext[GenericKeyConstants.BatchRequestContext] as BatchRequestContext;

            // This is checked before the type, so outside a batch a null type returns null instead
            // of throwing.
            if (batchRequestContext == null)
            {
                return null;
            }

            if (batchObjectType == null)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidBatchObjectType);
            }

            var failed = new List<FailedResource>();
            var success = new List<SuccessfulResource>();
            for (var index = 0; index < batchRequestContext.BatchListSize; index++)
            {
                // ReSharper disable once AssignNullToNotNullAttribute
                var id = requestContext.ResultList.GetIdOfResultObjectByIndex(index) ?? string.Empty;
                BatchRequestMessageList messages;

                // An index with no recorded messages counts as succeeded. Index is stored 1-based,
                // matching the message prefix.
                if (!batchRequestContext.MessagesPerBatchListElement.TryGetValue(index, out messages) ||
                     messages.IsSuccessful)
                {
                    var resource = new SuccessfulResource {Id = id, Index = index + 1};
                    if (messages != null)
                    {
                        resource.Items = messages.ToArray();
                    }

                    success.Add(resource);
                }
                else
                {
                    // The failure reason carries every message of the element, and its headline
                    // Message is the description of the last one.
                    failed.Add(new FailedResource
                    {
                        Id = id, Index = index + 1,
                        Reason = new MessageContainer
                        {
                            Id = id, Messages = messages.ToArray(),
                            Message = messages.Last().Description
                        }
                    });
                }
            }

            // Empty lists become null rather than empty arrays, so when every element succeeds,
            // Failed is null.
            return new BatchResponse {
                Id = "1",
                Succeeded = success.Count > 0 ? success.ToArray() : null,
                Failed = failed.Count > 0 ? failed.ToArray() : null};
        }
    }
}
