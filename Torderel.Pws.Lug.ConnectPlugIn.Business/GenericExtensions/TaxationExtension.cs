/*
 * Reduces the context graph of taxation requests to one taxation step addressed by the employee.
 * After the base compares the body id with the employee id, the Employee element's filter id moves
 * onto a new taxation element that replaces the old one, and the Employee element itself is
 * removed.
 */
using System;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class TaxationExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(Taxation); }
        }

        /// <inheritdoc />
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            CompareIdFromBodyWithEmployeeId(requestContext);
            var filterIdOfEmployee = requestContext.ContextGraph.GetElementByType(typeof(Employee)).FilterId;
            requestContext.ContextGraph.RemoveElementByType(typeof(Employee));
            var resourceTaxationElement = new ContextGraphElement(BusinessObjectType, filterIdOfEmployee);
            requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, resourceTaxationElement);
        }
    }
}
