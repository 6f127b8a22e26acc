/*
 * Replaces the Employee element of the context graph with an Address element that carries the same
 * filter id, so the employee filter now targets addresses.
 */
using System;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class AddressExtension : BusinessObjectExtensionBase
    {
        /// <summary>
        /// Gets the type of the business object.
        /// </summary>
        /// <value>The type of the business object.</value>
        public override Type BusinessObjectType
        {
            get { return typeof(Address); }
        }

        /// <summary>
        /// Called when [on complete filter context].
        /// </summary>
        /// <param name="requestContext">The request context.</param>
        /// <param name="repository">The repository.</param>
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            // Called first, while the graph still holds the Employee element.
            CompareIdFromBodyWithEmployeeId(requestContext);

            // Reading FilterId needs an Employee element in the graph and must happen before it is
            // removed.
            string filterId =
                requestContext.ContextGraph.GetElementByType(typeof(Employee)).FilterId;
            requestContext.ContextGraph.RemoveElementByType(typeof(Employee));

            var contextGraphElement = new ContextGraphElement(BusinessObjectType, filterId);
            requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, contextGraphElement);
        }
    }
}
