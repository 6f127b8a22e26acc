/*
 * Writes the fields of a history group (an array of rows, each valid from a month) into the row
 * of the request's reference month. The engine updates the row that starts in that month, or
 * inserts one there as a copy of the row valid before it. Plain sub-fields are written one by
 * one; the sub-fields of a connection in the group are written all together or not at all.
 */
using System.Collections.Generic;
using System.Linq;
using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal sealed class HistoryArrayAttribute : WriteableAttribute
    {
        private readonly Date referenceDate;

        /// <summary>The editable sub-fields by their path within a row, one list per plain field or connection.</summary>
        private readonly List<List<KeyValuePair<string, StimMetaAttribute>>> parts;

        public HistoryArrayAttribute(StimMetaAttribute groupAttribute, Date referenceDate)
        {
            StimMetaAttribute = groupAttribute;
            this.referenceDate = referenceDate;
            parts = groupAttribute.SubAttributeArray.Where(a => a.IsEditable)
                .Select(a => a.AttributeType == StimMetaAttribute.EAttributeType.eConnectionAttribute
                    ? a.SubAttributeArray.Where(s => s.IsEditable).Select(s => new KeyValuePair<string, StimMetaAttribute>(s.Attriplex + " von " + a.Attriplex, s)).ToList()
                    : new List<KeyValuePair<string, StimMetaAttribute>> { new KeyValuePair<string, StimMetaAttribute>(a.Attriplex, a) })
                .ToList();
        }

        public override bool HasAllMandatoryValues(ValueDictionary valueDictionary)
        {
            return parts.All(part => part.All(e => valueDictionary.ContainsKey(e.Value.FieldId)) || !part.Any(e => valueDictionary.ContainsKey(e.Value.FieldId)));
        }

        public override bool HasAnyValue(ValueDictionary valueDictionary)
        {
            return FieldIds.Any(valueDictionary.ContainsKey);
        }

        public override void Set(RequestContext requestContext)
        {
            var hierarchyElement = requestContext.BusinessObjectHierarchy.GetHierarchyElementByName(StimMetaAttribute.AttriplexRoot);
            if (hierarchyElement.PersAggHandleIsEmpty)
            {
                return;
            }

            var month = Abrechnungsdatum.CreateInstance((ushort)referenceDate.Month, (ushort)referenceDate.Year);
            var group = CDLCIEL_AttributeInfo.CreateInstance(Attriplex);
            foreach (var entry in parts.SelectMany(part => part))
            {
                object value;
                if (!requestContext.ValueDictionary.TryGetValue(entry.Value.FieldId, out value))
                {
                    continue;
                }

                if (IsEnum(entry.Value))
                {
                    value = EnumConversion.ConvToPws(value?.ToString(), entry.Value.AttributeClassId);
                }

                string valueToSet;
                if (!GetFormattedStringValue(value, entry.Value.AttributeClassId, out valueToSet))
                {
                    throw new ConceptualException(GeneralConstants.Messages.FieldCouldNotBeSet(requestContext.ValueDictionary.GetFieldName(entry.Value.FieldId)));
                }

                if (requestContext.CielMainService.SetHistAttribute(hierarchyElement.PersAggHandle, group, month, CDLCIEL_AttributeInfo.CreateInstance(entry.Key), valueToSet,
                        OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.CHECK_CORRECTNESS)) != CIELDefines.WRAP_CIEL_OK)
                {
                    throw new TechnicalException(GeneralConstants.Messages.OneOfFieldsCouldNotBeSet(FieldIds.Select(requestContext.ValueDictionary.GetFieldName)));
                }
            }
        }

        public override int FieldId => UndefinedFieldId;

        public override IEnumerable<int> FieldIds => parts.SelectMany(part => part).Select(e => e.Value.FieldId);

        public override int ClassId => StimMetaAttribute.AttributeClassId;

        public override string Attriplex => StimMetaAttribute.Attriplex;
    }
}
