/*
 * Writes one incoming field into the payroll system. It finds the hierarchy element named by the
 * attribute's root and does nothing if that element has no persistent handle. Otherwise it takes
 * the field's value, converts enum values, and formats the value through GetFormattedStringValue.
 * It then calls SetAttribute with correctness checking.
 */
using System.Collections.Generic;
using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;
using DateTime = System.DateTime;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal sealed class StandardAttribute : WriteableAttribute
    {
        public StandardAttribute(StimMetaAttribute stimMetaAttribute)
        {
            StimMetaAttribute = stimMetaAttribute;
        }

        public override bool HasAllMandatoryValues(ValueDictionary valueDictionary)
        {
            // A standard attribute covers a single field, so having all mandatory values and
            // having any value both mean that the field is present.
            return valueDictionary.ContainsKey(FieldId);
        }

        public override bool HasAnyValue(ValueDictionary valueDictionary)
        {
            return HasAllMandatoryValues(valueDictionary);
        }

        public override void Set(RequestContext requestContext)
        {
            BusinessObjectHierarchyElement resourceHierarchyElement = requestContext.BusinessObjectHierarchy.GetRestResourceElement();

            BusinessObjectHierarchyElement hierarchyElement = requestContext.BusinessObjectHierarchy.GetHierarchyElementByName(StimMetaAttribute.AttriplexRoot);

            // Without a persistent handle, nothing is written and no error is raised.
            if (hierarchyElement.PersAggHandleIsEmpty)
            {
                return;
            }

            CDLCIEL_HandleAggHandle containerToWrite = hierarchyElement.PersAggHandle;
            
            object value;
            // When the field was not sent, the attribute is left unchanged.
            if (requestContext.ValueDictionary.TryGetValue(FieldId, out value))
            {
                if (IsEnum(StimMetaAttribute))
                {
                    // Enum values are mapped to their payroll representation for this class ID; a
                    // null value passes null.
                    value = EnumConversion.ConvToPws(value?.ToString(), ClassId);
                }

                string valueToSet;

                // if we would set an attribute by name, we need first to be sure that the element that provides the attributes by name has been written.
                // this method can't be applied to the rest service element.
                if (FieldId != resourceHierarchyElement.FieldId)
                {
                    // A value that cannot be converted is treated as bad input
                    // (ConceptualException), unlike a failed write (TechnicalException).
                    if (!GetFormattedStringValue(value, ClassId, out valueToSet))
                    {
                        throw new ConceptualException(GeneralConstants.Messages.FieldCouldNotBeSet(requestContext.ValueDictionary.GetFieldName(FieldId)));
                    }
                }
                else
                {
                    // The resource element's own field bypasses formatting, so its value must
                    // already be a string; any other type throws InvalidCastException.
                    valueToSet = (string)value;
                }

                if (requestContext.CielMainService.SetAttribute(containerToWrite, Attriplex, valueToSet, OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.CHECK_CORRECTNESS)) != CIELDefines.WRAP_CIEL_OK)
                {
                    throw new TechnicalException(GeneralConstants.Messages.FieldCouldNotBeSet(requestContext.ValueDictionary.GetFieldName(FieldId)));
                }
            }
        }

        public override int FieldId => StimMetaAttribute.FieldId;

        public override IEnumerable<int> FieldIds => new List<int>() { FieldId };

        public override int ClassId => StimMetaAttribute.AttributeClassId;
        
        public override string Attriplex => StimMetaAttribute.Attriplex;
    }
}
