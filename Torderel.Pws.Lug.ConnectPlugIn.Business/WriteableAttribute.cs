/*
 * Base class for attributes written into the payroll system. Subclasses supply the field IDs, the
 * class ID and Set. GetFormattedStringValue creates a data type instance from the class ID and
 * assigns the value with a type-specific cast and range check. It then converts the instance into
 * the system's string form.
 */
using System;
using System.Collections.Generic;
using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;
using Torderel.Pws.Lug.Wrap.TL;
using Date = Torderel.Connect.Contracts.Date;
using DateTime = System.DateTime;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal abstract class WriteableAttribute
    {
        /// <summary>
        /// Marks a meta attribute field that is not set; IsEnum compares against it.
        /// </summary>
        protected const int UndefinedFieldId = -1;

        public StimMetaAttribute StimMetaAttribute { get; protected set; }

        public abstract bool HasAllMandatoryValues(ValueDictionary valueDictionary);

        public abstract bool HasAnyValue(ValueDictionary valueDictionary);

        public abstract void Set(RequestContext requestContext);

        public abstract int FieldId { get; }

        public abstract IEnumerable<int> FieldIds { get; }

        public abstract int ClassId { get; }

        public abstract string Attriplex { get; }

        protected static bool GetFormattedStringValue(object value, int classId, out string result)
        {
            var valueToSet = OMDataType.Upcast(OMMeta.CreateInstance((ushort)classId));
            if (!AssignToDtDataType(value, valueToSet))
            {
                // On failure the output is an empty string and the caller decides how to report
                // it.
                result = string.Empty;
                return false;
            }

            valueToSet.ConvToOFL(out result);
            return true;
        }

        private static bool AssignToDtDataType(object value, OMDataType result)
        {
            // Null is always accepted and stored as undefined.
            if (value == null)
            {
                result.SetUndefined();
                return true;
            }

            var success = true;
            // The branches are tested in order, so a type that passes more than one IsOfType check
            // is handled by the first. Casts unbox directly, so the boxed type must match exactly:
            // for example, a boxed long sent to DTLong throws InvalidCastException instead of
            // returning false.
            if (OMObjectId.IsOfType(result))
            {
                OMObjectId.Upcast(result).SetFromSQL((string)value);
            }
            else if (DTString.IsOfType(result))
            {
                var stringValue = (string)value;
                var dtString = DTString.Upcast(result);
                // The check runs before assignment; a rejected value leaves the data type
                // unassigned and returns false.
                success = dtString.IsCorrect(stringValue);
                if (success)
                {
                    dtString.Assign(stringValue);
                }
            }
            else if (Wahrheit.IsOfType(result))
            {
                // A Boolean becomes the character 'J' or 'N' for Wahrheit, and 1 or 0 for
                // Schalter, so true gives 'J' here.
                Wahrheit.Upcast(result).Assign((sbyte)(((bool)value) ? 'J' : 'N'));
            }
            else if (Schalter.IsOfType(result))
            {
                Schalter.Upcast(result).Assign((sbyte)(((bool)value) ? 1 : 0));
            }
            else if (OMEnumeration.IsOfType(result))
            {
                result.SetFromOFL((string)value, false, TLOutputFormat.CreateInstance(TLOutputFormat.EOutputFormatType.INTERNAL));
            }
            else if (DTLong.IsOfType(result))
            {
                DTLong.Upcast(result).Assign((int)value);
            }
            else if (DTShort.IsOfType(result))
            {
                var shortValue = (short)value;
                var dtShort = DTShort.Upcast(result);
                success = dtShort.IsCorrect(shortValue);
                if (success)
                {
                    dtShort.Assign(shortValue);
                }
            }
            else if (DTChar.IsOfType(result))
            {
                DTChar.Upcast(result).Assign((sbyte)value);
            }
            else if (Abrechnungsdatum.IsOfType(result))
            {
                DateTime dateTime;
                // The API string is parsed into a DateTime; an unparsable string returns false.
                success = DataProviders.DataProviderBase.ConvertApiStringToMonthOfEmergence((string)value, out dateTime);
                if (success)
                {
                    Abrechnungsdatum.Upcast(result).Assign(dateTime);
                }
            }
            else if (DTDate.IsOfType(result))
            {
                // The value must be a Date, which is converted explicitly to DateTime.
                DTDate.Upcast(result).Assign((DateTime)((Date)value));
            }
            else if (DTDecimal.IsOfType(result))
            {
                // The value must be a boxed double and is range-checked before assignment.
                var doubleValue = (double)value;
                var dtDecimal = DTDecimal.Upcast(result);
                success = dtDecimal.IsCorrect(doubleValue);
                if (success)
                {
                    dtDecimal.Assign(doubleValue);
                }
            }
            else if (SV_Nummer.IsOfType(result))
            {
                SV_Nummer.Upcast(result).Assign((string)value);
            }
            else
            {
                // Data types not listed here cannot be written and are reported as failures.
                success = false;
            }

            return success;
        }

        protected static bool IsEnum(StimMetaAttribute stimMetaAttribute)
        {
            // An attribute counts as an enum when it has an enum short field ID.
            return stimMetaAttribute.EnumShortFieldId != UndefinedFieldId;
        }
    }
}
