/*
 * Rewrites the context graph of personal-data requests so that the resource is addressed by the
 * employee's id. After the base check of the body id against the employee id, the Employee
 * element's filter id is taken and the Employee element is removed. The personal-data element is
 * then replaced with one filtered by that id, leaving a single step to resolve.
 */
using System;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class PersonalDataExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(PersonalData); }
        }

        /// <inheritdoc />
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            CompareIdFromBodyWithEmployeeId(requestContext);
            var filterIdOfEmployee = requestContext.ContextGraph.GetElementByType(typeof(Employee)).FilterId;
            requestContext.ContextGraph.RemoveElementByType(typeof(Employee));
            var resourcePersonalDataElement = new ContextGraphElement(BusinessObjectType, filterIdOfEmployee);
            requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, resourcePersonalDataElement);
        }
    }
}
