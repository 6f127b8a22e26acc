/*
 * Handles private-insurance requests, which hang below an employee. Updates replace the resource
 * element with one that has an empty filter id. Each created transfer object gets the Employee
 * element's filter id as its own Id before it is handed to the base hook.
 */
using System;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class PrivateInsuranceExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(PrivateInsurance); }
        }

        /// <inheritdoc />
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            CompareIdFromBodyWithEmployeeId(requestContext);
            // Only updates reset the filter id; other modes keep the element as the graph built
            // it, after the body id has been compared with the employee id.
            if ((requestContext.RequestMode & RequestModes.Update) != 0)
            {
                requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, new ContextGraphElement(BusinessObjectType, string.Empty));
            }
        }

        /// <inheritdoc />
        public override void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
        {
            // Objects of other types, and cases without an Employee element or with an empty
            // filter id, return here without reaching the base hook.
            if (!(dataTransferObject is PrivateInsurance privateInsurance))
            {
                return;
            }

            var filterIdOfEmployee = requestContext.ContextGraph.GetElementByType(typeof(Employee))?.FilterId;
            if (string.IsNullOrEmpty(filterIdOfEmployee))
            {
                return;
            }

            privateInsurance.Id = filterIdOfEmployee;
            base.OnDataTransferObjectCreated(requestContext, dataTransferObject);
        }
    }
}
