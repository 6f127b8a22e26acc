/*
 * Translates the social-insurance legal-treatment field between the interface's two text values
 * and the payroll system's boolean. Inbound, the text in entry 5928 is swapped for true or false.
 * Outbound, OnSetProperty reads the historical attribute for the request's reference month and
 * returns the matching text. The context graph is reduced to one social-insurance step that
 * carries the employee's filter id.
 */
using System;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.DT;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class SocialInsuranceExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(SocialInsurance); }
        }

        /// <inheritdoc />
        public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
        {
            CompareIdFromBodyWithEmployeeId(requestContext);
            var filterIdOfEmployee = requestContext.ContextGraph.GetElementByType(typeof(Employee)).FilterId;
            requestContext.ContextGraph.RemoveElementByType(typeof(Employee));
            var resourceSocialInsuranceElement = new ContextGraphElement(BusinessObjectType, filterIdOfEmployee);
            requestContext.ContextGraph.ReplaceElementByType(BusinessObjectType, resourceSocialInsuranceElement);
        }

        /// <inheritdoc />
        public override void OnCompleteValueDictionary(RequestContext requestContext)
        {
            // Requests that do not carry entry 5928 are left unchanged.
            if (!requestContext.ValueDictionary.TryGetValue(5928, out object outputValue))
            {
                return;
            }

            var legalTreatment = (string)outputValue;
            // The text is replaced by a boolean under the same key: the "ost" text becomes true
            // and the "west" text false. The old entry is removed first so the new one takes its
            // place, and any other text fails as an unknown enum value.
            if (string.CompareOrdinal(legalTreatment, "anwendung_der_sv_bestimmungen_ost") == 0)
            {
                requestContext.ValueDictionary.RemoveElement(5928);
                requestContext.ValueDictionary.Add(5928, true,
                    "LegalTreatment");
            }
            else if (string.CompareOrdinal(legalTreatment, "anwendung_der_sv_bestimmungen_west") == 0)
            {
                requestContext.ValueDictionary.RemoveElement(5928);
                requestContext.ValueDictionary.Add(5928,
                    false, "LegalTreatment");
            }
            else
            {
                throw new ConceptualException(GeneralConstants.Messages.EnumNotFound(legalTreatment));
            }
        }

        /// <inheritdoc />
        public override object OnSetProperty(RequestContext requestContext, int propertyFieldId, object value)
        {
            // The handle is fetched for every field, though only field 5928 uses it.
            var personAttribHandle = requestContext.BusinessObjectHierarchy.GetRestResourceElement().PersAggHandle;

            if (propertyFieldId == 5928)
            {
                var attributeInfoInform = CDLCIEL_AttributeInfo.CreateInstance("Hist_Array_Kennz_NBL von MA_SV von MA_Statistik");
                // The reference date is reduced to month and year, so the historical value is read
                // for the whole accounting month of the request.
                var referenceDate = Abrechnungsdatum.CreateInstance((ushort)requestContext.ReferenceDate.Month, (ushort)requestContext.ReferenceDate.Year);
                var attributeInfoValue = CDLCIEL_AttributeInfo.CreateInstance("Wahr");
                // Any return code other than WRAP_CIEL_OK ends the request with an invalid-field
                // error naming the resource's class id and this field.
                if (requestContext.CielMainService.GetHistAttribute(personAttribHandle, attributeInfoInform, referenceDate, attributeInfoValue, out string outputValue) !=
                    CIELDefines.WRAP_CIEL_OK)
                {
                    throw new TechnicalException(GeneralConstants.Messages.InvalidFieldId(requestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId, propertyFieldId));
                }

                if (string.CompareOrdinal(outputValue, "J") == 0)
                {
                    return "anwendung_der_sv_bestimmungen_ost";
                }
                // "J" maps to the "ost" text, and "N" or an empty or null value maps to "west".
                // Any other value falls through, and the incoming value is returned unchanged.
                if (string.IsNullOrEmpty(outputValue) || string.CompareOrdinal(outputValue, "N") == 0)
                {
                    return "anwendung_der_sv_bestimmungen_west";
                }
            }

            return value;
        }
    }
}
