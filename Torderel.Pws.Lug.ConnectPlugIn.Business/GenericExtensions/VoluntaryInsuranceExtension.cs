/*
 * Translates the voluntary nursing-insurance premium mode between one interface value and two
 * payroll attributes. Inbound, the text in entry 9580 is replaced by the internal premium text,
 * and entry 12575, "IsPaidByEmployee", is added as a boolean. Outbound, OnSetProperty reads
 * "PV_frw_AG_Zuschuss_aus_Entgelt" and "PV_freiwillig" and derives the interface text from the
 * pair. Updates get a resource element with an empty filter id, and created objects take the
 * employee's filter id as their Id.
 */
using System;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class VoluntaryInsuranceExtension : BusinessObjectExtensionBase
    {
        /// <inheritdoc />
        public override Type BusinessObjectType
        {
            get { return typeof(VoluntaryInsurance); }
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
            // Other types, and cases without a usable employee filter id, return before the base
            // hook.
            if (!(dataTransferObject is VoluntaryInsurance voluntaryInsurance))
            {
                return;
            }

            var filterIdOfEmployee = requestContext.ContextGraph.GetElementByType(typeof(Employee))?.FilterId;
            if (string.IsNullOrEmpty(filterIdOfEmployee))
            {
                return;
            }

            voluntaryInsurance.Id = filterIdOfEmployee;
            base.OnDataTransferObjectCreated(requestContext, dataTransferObject);
        }

        /// <inheritdoc />
        public override void OnCompleteValueDictionary(RequestContext requestContext)
        {
            // Nothing is mapped when entry 9580 is absent; a value that is present is cast to a
            // string before it is compared.
            if (!requestContext.ValueDictionary.TryGetValue(9580, out object outputValue))
            {
                return;
            }

            var premiumMode = (string)outputValue;
            // Both automatic modes map to the same internal text and differ only in entry 12575:
            // "automatisch_berechnet" gives false and "automatisch_mit_zuschuss_auf_entgelt" gives
            // true.
            if (string.CompareOrdinal(premiumMode, "automatisch_berechnet") == 0)
            {
                requestContext.ValueDictionary.RemoveElement(9580);
                requestContext.ValueDictionary.Add(9580,
                    "hoechstbeitrag_automatisch_berechnet",
                    "MaximalPremiumForVoluntaryNursingInsurance");
                requestContext.ValueDictionary.Add(12575,
                    false, "IsPaidByEmployee");
            }
            else if (string.CompareOrdinal(premiumMode, "automatisch_mit_zuschuss_auf_entgelt") == 0)
            {
                requestContext.ValueDictionary.RemoveElement(9580);
                requestContext.ValueDictionary.Add(9580,
                    "hoechstbeitrag_automatisch_berechnet",
                    "MaximalPremiumForVoluntaryNursingInsurance");
                requestContext.ValueDictionary.Add(12575,
                    true, "IsPaidByEmployee");
            }
            else if (string.CompareOrdinal(premiumMode, "manuell_mit_betragsangabe") == 0)
            {
                // The manual mode maps to its own internal text with entry 12575 set to false; any
                // other text fails as an unknown enum value.
                requestContext.ValueDictionary.RemoveElement(9580);
                requestContext.ValueDictionary.Add(9580,
                    "abweichender_hoechstbeitrag_manuelle_eingabe",
                    "MaximalPremiumForVoluntaryNursingInsurance");
                requestContext.ValueDictionary.Add(12575,
                    false, "IsPaidByEmployee");
            }
            else
            {
                throw new ConceptualException(GeneralConstants.Messages.EnumNotFound(premiumMode));
            }
        }

        /// <inheritdoc />
        public override object OnSetProperty(RequestContext requestContext, int propertyFieldId, object value)
        {
            var personAttribHandle = requestContext.BusinessObjectHierarchy.GetRestResourceElement().PersAggHandle;

            if (propertyFieldId == 9580)
            {
                var attributeInfoA = CDLCIEL_AttributeInfo.CreateInstance("PV_frw_AG_Zuschuss_aus_Entgelt");
                // Both attributes are read before any comparison, so a failed read of either one
                // fails the field, even when "PV_freiwillig" alone would decide the result.
                if (requestContext.CielMainService.GetAttribute(personAttribHandle, attributeInfoA, out string outputValue) !=
                    CIELDefines.WRAP_CIEL_OK)
                {
                    throw new TechnicalException(GeneralConstants.Messages.InvalidFieldId(requestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId, propertyFieldId));
                }

                var attributeInfoB = CDLCIEL_AttributeInfo.CreateInstance("PV_freiwillig");
                if (requestContext.CielMainService.GetAttribute(personAttribHandle, attributeInfoB, out string outputValueTmp) !=
                    CIELDefines.WRAP_CIEL_OK)
                {
                    throw new TechnicalException(GeneralConstants.Messages.InvalidFieldId(requestContext.BusinessObjectHierarchy.GetRestResourceElement().MetaPersAgg.ClassId, propertyFieldId));
                }

                // "J" with "normal" gives the mode with surcharge, and "N" with "normal" gives the
                // plain automatic mode. "manuell" gives the manual mode whatever the first
                // attribute holds, and any other pair returns the incoming value unchanged.
                if (string.CompareOrdinal(outputValue, "J") == 0 &&
                    string.CompareOrdinal(outputValueTmp, "normal") == 0)
                {
                    return "automatisch_mit_zuschuss_auf_entgelt";
                }
                if (string.CompareOrdinal(outputValue, "N") == 0 &&
                    string.CompareOrdinal(outputValueTmp, "normal") == 0)
                {
                    return "automatisch_berechnet";
                }
                if (string.CompareOrdinal(outputValueTmp, "manuell") == 0)
                {
                    return "manuell_mit_betragsangabe";
                }
            }

            return value;
        }
    }
}
