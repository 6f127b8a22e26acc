/*
 * Defines the per-API-version hooks; by default a message passes through unchanged and no batch
 * result is produced.
 */
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Message;
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal abstract class DataProviderExtensionBase
    {
        /// <summary>
        /// The API versions an implementation serves, such as {1} or {2}.
        /// </summary>
        public abstract int[] ApiVersions { get; }

        public virtual ProcessMessage OnCreateMessage(RequestContext requestContext, ProcessMessage message)
        {
            return message;
        }

        public virtual ServiceBusObject CreateBatchResult(RequestContext requestContext, Type batchObjectType)
        {
            return null;
        }
    }
}
