/*
 * Handles vacation-entitlement requests below an employee. Updates get a resource element with an
 * empty filter id, and created transfer objects take the Employee element's filter id as their Id
 * before the base hook sees them. Creates and updates also add the reference year as entry 17245
 * under the name "Anzeigejahr".
 */
using System;
using System.Globalization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class VacationEntitlementExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(VacationEntitlement); }
        }

        /// <inheritdoc />
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            CompareIdFromBodyWithEmployeeId(requestContext);
            if ((requestContext.RequestMode & RequestModes.Update) != 0)
            {
                requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, new ContextGraphElement(BusinessObjectType, string.Empty));
            }
        }

        /// <inheritdoc />
        public override void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
        {
            // Without a matching type, an Employee element and a non-empty filter id, the object
            // is not passed to the base hook.
            if (!(dataTransferObject is VacationEntitlement vacationEntitlement))
            {
                return;
            }

            var filterIdOfEmployee = requestContext.ContextGraph.GetElementByType(typeof(Employee))?.FilterId;
            if (string.IsNullOrEmpty(filterIdOfEmployee))
            {
                return;
            }

            vacationEntitlement.Id = filterIdOfEmployee;
            base.OnDataTransferObjectCreated(requestContext, dataTransferObject);
        }

        /// <inheritdoc />
        public override void OnCompleteValueDictionary(RequestContext requestContext)
        {
            // CreateOrUpdate is tested as a flag mask, so a request with either mode set gets the
            // year entry.
            if ((requestContext.RequestMode & RequestModes.CreateOrUpdate) != 0)
            {
                var year = requestContext.ReferenceDate.Year;
                // Invariant culture keeps the year a plain digit string whatever the server's
                // culture settings are.
                requestContext.ValueDictionary.Add(17245,
                    year.ToString(CultureInfo.InvariantCulture), "Anzeigejahr");
            }
        }
    }
}
