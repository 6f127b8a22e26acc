/*
 * Retargets the Employee entry of the request's context graph to Account, so the filter id given
 * for the employee selects the account data instead.
 */
using System;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class AccountExtension : BusinessObjectExtensionBase
    {
        /// <summary>
        /// Gets the type of the business object.
        /// </summary>
        /// <value>The type of the business object.</value>
        public override Type BusinessObjectType
        {
            get { return typeof(Account); }
        }

        /// <summary>
        /// Called when [on complete filter context].
        /// </summary>
        /// <param name="requestContext">The request context.</param>
        /// <param name="repository">The repository.</param>
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            // The base class check runs before the Employee element is removed from the graph.
            CompareIdFromBodyWithEmployeeId(requestContext);

            // The Employee element must be present, otherwise reading FilterId fails with
            // NullReferenceException. The id is read before the removal below.
            string filterId =
                requestContext.ContextGraph.GetElementByType(typeof(Employee)).FilterId;
            requestContext.ContextGraph.RemoveElementByType(typeof(Employee));

            var contextGraphElement = new ContextGraphElement(BusinessObjectType, filterId);
            requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, contextGraphElement);
        }
    }
}
