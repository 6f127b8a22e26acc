/*
 * Makes tax-card requests use the employee's filter id directly. The base hook first compares the
 * id in the body with the employee id. The Employee element's filter id is then read, that element
 * is dropped from the graph, and the tax-card element is replaced by one carrying the id, so only
 * the tax-card step is resolved.
 */
using System;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class TaxCardExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(TaxCard); }
        }

        /// <inheritdoc />
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            CompareIdFromBodyWithEmployeeId(requestContext);
            var filterIdOfEmployee = requestContext.ContextGraph.GetElementByType(typeof(Employee)).FilterId;
            requestContext.ContextGraph.RemoveElementByType(typeof(Employee));
            var resourceTaxCardElement = new ContextGraphElement(BusinessObjectType, filterIdOfEmployee);
            requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, resourceTaxCardElement);
        }
    }
}
