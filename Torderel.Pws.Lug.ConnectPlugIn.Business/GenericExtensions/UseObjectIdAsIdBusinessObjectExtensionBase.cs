/*
 * Shortens each transfer object's Id to its last twelve characters with leading zeros removed,
 * then adds the object to the result list. For example, "X000000004711" (13 characters) becomes
 * "000000004711" and then "4711". A null Id stays null.
 */
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal abstract class UseObjectIdAsIdBusinessObjectExtensionBase : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
        {
            dataTransferObject.Id = dataTransferObject.Id?.Substring(dataTransferObject.Id.Length - 12, 12).TrimStart('0');
            requestContext.ResultList.Add(dataTransferObject);
        }
    }
}
