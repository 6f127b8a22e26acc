/*
 * Adapts month-record requests to the payroll system. When the context graph is completed, it
 * reads the personnel number from the request body and inserts an Employee step right after the
 * month record, so the record is resolved under that employee. When the value dictionary is
 * completed, it settles the accounting date from the client and the requested month and writes it
 * to the record's "Abr_Datum" attribute. While properties are set, two fields are blanked for rows
 * whose "Zeile_abgerechnet" is "N". Before anything other than a create is stored, the record's
 * filter is selected on its handle.
 */
using System;
using System.Linq;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Parameters;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.OM;
using Torderel.Pws.Lug.Wrap.TL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class MonthRecordExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(MonthRecord); }
        }

        /// <inheritdoc />
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            // Only requests that carry neither Read nor Delete get the employee step; for reads
            // and deletes the graph is left as it is.
            if ((requestContext.RequestMode & (RequestModes.Read | RequestModes.Delete)) == 0)
            {
                var type = BusinessObjectType;
                var body = repository.GetSingularContent(type);
                // The personnel number is read by reflection from the singular body, so a body
                // type without this property, or one where it is null, fails with the same
                // missing-field error.
                var propertyInfo = type.GetProperty("PersonnelNumber");
                if (propertyInfo == null)
                {
                    throw new ConceptualException(GeneralConstants.Messages.MandatoryFieldIsMissing("PersonnelNumber"));
                }
                var propertyValue = propertyInfo.GetValue(body);
                if (propertyValue == null)
                {
                    throw new ConceptualException(GeneralConstants.Messages.MandatoryFieldIsMissing(propertyInfo.Name));
                }
                var personnelNumber = propertyValue.ToString();
                DataProviderBase.ValidateField(personnelNumber, 6010, propertyInfo.Name);

                // The Employee element goes directly after the month record, and the personnel
                // number is its filter id: a body with PersonnelNumber 4711 yields an Employee
                // element filtered by "4711".
                var indexOfMonthRecord = requestContext.ContextGraph.FindIndex(element => element.DataType == type);
                var employeeElement = new ContextGraphElement(typeof(Employee), personnelNumber);
                requestContext.ContextGraph.Insert(indexOfMonthRecord + 1, employeeElement);
            }
        }

        /// <inheritdoc />
        public override void OnCompleteValueDictionary(RequestContext requestContext)
        {
            // Request date from client entity
            var clientElement = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
            string requestDateString;
            // The accounting-date wrapper is released on every way out, returns and throws included.
            using (var clientRequestDate = Abrechnungsdatum.CreateInstance())
            {
                if (clientElement == null)
                {
                    throw new TechnicalException(GeneralConstants.Messages.HierarchyElementNotFound(typeof(Client)));
                }

                // The client's current accounting date is fetched before the optional entry is looked
                // up, so it is read even when entry 14338 is absent.
                requestContext.CielMainService.ErmittleAktAbrDatum(clientElement.PersAggHandle, clientRequestDate);

                // Without entry 14338 nothing more happens, and the "origin" entry at the end is not
                // added either.
                if (!requestContext.ValueDictionary.TryGetValue(14338, out object monthRecordRequestDateAsObject))
                {
                    return;
                }

                if (!DataProviderBase.ConvertApiStringToMonthOfEmergence((string)monthRecordRequestDateAsObject, out DateTime monthRecordRequestDate))
                {
                    throw new ConceptualException(GeneralConstants.Messages.MandatoryFieldIsMissing("MonthOfEmergence"));
                }

                DateTime requestDate;
                if (clientRequestDate.IsDefined())
                {
                    // The two dates are compared by month. A result of 1 takes the month from the
                    // request; any other result keeps the client's accounting date.
                    requestDate = DataProviderBase.CompareDatesByMonth(clientRequestDate.Value(), monthRecordRequestDate) == 1 ? monthRecordRequestDate : clientRequestDate.Value();
                }
                else
                {
                    throw new ConceptualException(GeneralConstants.Messages.UnknownExceptionCause("The client does not contain a valid accounting month."));
                }

                // The chosen date is written back into the same accounting-date object, so that it can
                // be converted with the output date format.
                clientRequestDate.Assign(requestDate);

                // Store request date to month record in connect format
                clientRequestDate.ConvToOFL(out requestDateString, GeneralConstants.DateTimeConverter.OutputFormatDate);
                var monthRecordElement = requestContext.BusinessObjectHierarchy.GetElementByType(BusinessObjectType);
                if (monthRecordElement != null)
                {
                    requestContext.CielMainService.SetAttribute(monthRecordElement.PersAggHandle, "Abr_Datum", requestDateString, OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.MINIMAL));
                }
                else
                {
                    throw new TechnicalException(GeneralConstants.Messages.HierarchyElementNotFound(BusinessObjectType));
                }

                requestContext.ValueDictionary.Add(50004, "torderel_connect", "origin");
            }
        }

        /// <inheritdoc />
        public override object OnSetProperty(RequestContext requestContext, int propertyFieldId, object value)
        {
            if (propertyFieldId == 13202 ||
                propertyFieldId == 14337)
            {
                var monthRecordElement = requestContext.BusinessObjectHierarchy.GetElementByType(BusinessObjectType);
                requestContext.CielMainService.GetAttribute(monthRecordElement.PersAggHandle, "Zeile_abgerechnet", out string outputValue);

                // For fields 13202 and 14337, a "Zeile_abgerechnet" value of "N" turns the
                // property into null; any other value, and every other field, passes the value
                // through unchanged.
                if (string.Equals(outputValue, "N"))
                {
                    return null;
                }
            }

            return value;
        }

        /// <inheritdoc />
        public override void BeforeStoreBusinessObject(RequestContext requestContext)
        {
            // Creates skip the filter selection, while every other mode points the month record's
            // handle at its filter before storing.
            if ((requestContext.RequestMode & RequestModes.Create) == 0)
            {
                var monthRecordElement = requestContext.BusinessObjectHierarchy.GetElementByType(BusinessObjectType);
                requestContext.CielMainService.SelectFilter(monthRecordElement.PersAggHandle, monthRecordElement.Filter);
            }
        }
    }
}
