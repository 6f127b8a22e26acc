/*
 * Converts enumeration values between the payroll engine and the API. The engine keeps an
 * enumeration value as its code ("4", "normal"); the API uses the value's text in lower case with
 * umlauts spelled out and every other run of non-letters as "_" ("wie Mandanteneinstellung" gives
 * "wie_mandanteneinstellung"). The table is built once from the engine's enumeration classes.
 * GetHistoricEnum reads the engine code of an attribute of a hierarchy element at the request's
 * reference month.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Text;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal static class EnumConversion
    {
        private static readonly Lazy<IDictionary<int, IEnumerable<ConversionElement>>> Table =
            new Lazy<IDictionary<int, IEnumerable<ConversionElement>>>(CreateTable);

        /// <summary>Per enumeration class id, its engine codes with their API texts.</summary>
        public static IDictionary<int, IEnumerable<ConversionElement>> ConversionPwsToApi => Table.Value;

        /// <summary>The engine code of an API text; null stays null, a class without table passes the text on.</summary>
        public static string ConvToPws(string apiText, int classId)
        {
            IEnumerable<ConversionElement> elements;
            if (apiText == null || !ConversionPwsToApi.TryGetValue(classId, out elements))
            {
                return apiText;
            }
            var element = elements.FirstOrDefault(e => e.ApiText == apiText);
            if (element == null)
            {
                throw new ConceptualException(GeneralConstants.Messages.EnumNotFound(apiText));
            }
            return element.PwsText;
        }

        /// <summary>The API text of an engine code; a code or class without table passes on as it is.</summary>
        public static string ConvToApi(string pwsText, int classId)
        {
            IEnumerable<ConversionElement> elements;
            if (pwsText == null || !ConversionPwsToApi.TryGetValue(classId, out elements))
            {
                return pwsText;
            }
            return elements.FirstOrDefault(e => e.PwsText == pwsText)?.ApiText ?? pwsText;
        }

        /// <summary>
        /// The engine code of the attribute on the element's handle; an attribute in a history group
        /// is read at the request's reference month. Null when there is no element, handle or attribute.
        /// </summary>
        public static string GetHistoricEnum(RequestContext requestContext, BusinessObjectHierarchyElement parent, StimMetaAttribute attribute)
        {
            if (parent == null || parent.PersAggHandleIsEmpty || attribute == null)
            {
                return null;
            }
            string value;
            int result;
            var owner = attribute.GetOwnerAttribute();
            if (owner != null && owner.AttributeType == StimMetaAttribute.EAttributeType.HIST_GRP_TYP)
            {
                var month = Abrechnungsdatum.CreateInstance((ushort)requestContext.ReferenceDate.Month, (ushort)requestContext.ReferenceDate.Year);
                result = requestContext.CielMainService.GetHistAttribute(parent.PersAggHandle, CDLCIEL_AttributeInfo.CreateInstance(owner.Attriplex),
                    month, CDLCIEL_AttributeInfo.CreateInstance(attribute.Attriplex), out value);
            }
            else
            {
                var path = owner == null ? attribute.Attriplex : attribute.Attriplex + " von " + owner.Attriplex;
                result = requestContext.CielMainService.GetAttribute(parent.PersAggHandle, path, out value);
            }
            if (result != CIELDefines.WRAP_CIEL_OK)
            {
                throw new TechnicalException(GeneralConstants.Messages.InvalidFieldId(parent.MetaPersAgg.ClassId, attribute.FieldId));
            }
            return value;
        }

        private static IDictionary<int, IEnumerable<ConversionElement>> CreateTable()
        {
            var table = new Dictionary<int, IEnumerable<ConversionElement>>();
            foreach (var classId in OMEnumeration.GetEnumerationClassIds())
            {
                var enumeration = OMEnumeration.Upcast(OMDataType.Upcast(OMMeta.CreateInstance((ushort)classId)));
                table.Add(classId, enumeration.GetValueTexts()
                    .Select(v => new ConversionElement { PwsText = v.Key, ApiText = ToApiText(v.Value) }).ToList().AsReadOnly());
            }
            return new ReadOnlyDictionary<int, IEnumerable<ConversionElement>>(table);
        }

        private static string ToApiText(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text.ToLower(CultureInfo.InvariantCulture))
            {
                var spelled = c == 'ä' ? "ae" : c == 'ö' ? "oe" : c == 'ü' ? "ue" : c == 'ß' ? "ss" : char.IsLetterOrDigit(c) ? c.ToString() : "_";
                if (spelled != "_" || (result.Length > 0 && result[result.Length - 1] != '_'))
                {
                    result.Append(spelled);
                }
            }
            return result.ToString().TrimEnd('_');
        }
    }
}
