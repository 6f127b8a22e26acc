/*
 * Moves the filter id of the Employee element in the context graph onto an Activity element, so
 * the request is filtered on Activity rather than on Employee.
 */
using System;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class ActivityExtension : BusinessObjectExtensionBase
    {
        /// <summary>
        /// Gets the type of the business object.
        /// </summary>
        /// <value>The type of the business object.</value>
        public override Type BusinessObjectType
        {
            get { return typeof(Activity); }
        }

        /// <summary>
        /// Called when [on complete filter context].
        /// </summary>
        /// <param name="requestContext">The request context.</param>
        /// <param name="repository">The repository.</param>
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            // Runs while the Employee element is still in the graph.
            CompareIdFromBodyWithEmployeeId(requestContext);

            // The FilterId is taken before the removal below; a graph without an Employee element
            // fails here with NullReferenceException.
            string filterId =
                requestContext.ContextGraph.GetElementByType(typeof(Employee)).FilterId;
            requestContext.ContextGraph.RemoveElementByType(typeof(Employee));

            var contextGraphElement = new ContextGraphElement(BusinessObjectType, filterId);
            requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, contextGraphElement);
        }
    }
}
