/*
 * Stand-in for the payroll engine's data types: text, whole numbers, characters, dates,
 * decimals, truth values (J/N), switches (X/blank), accounting months (MM/yyyy), social security
 * numbers, and the change source that tags master-data changes. Each value is kept as its
 * canonical OFL text; Assign writes it, Value reads it back as the CLR type.
 */
using System;
using System.Globalization;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.Wrap.DT
{
    public sealed class DTString : OMDataType
    {
        internal DTString(TypeDef def) : base(def) { }

        public static bool IsOfType(OMDataType dataType) => dataType is DTString;

        public static DTString Upcast(OMDataType dataType) => (DTString)dataType;

        public bool IsCorrect(string value) => Check(string.IsNullOrEmpty(value) ? null : value);

        public void Assign(string value) => Text = string.IsNullOrEmpty(value) ? null : value;

        public string Value() => Text;
    }

    public sealed class DTLong : OMDataType
    {
        internal DTLong(TypeDef def) : base(def) { }

        public static bool IsOfType(OMDataType dataType) => dataType is DTLong;

        public static DTLong Upcast(OMDataType dataType) => (DTLong)dataType;

        public void Assign(int value) => Text = value.ToString(CultureInfo.InvariantCulture);

        public int Value() => Text == null ? 0 : int.Parse(Text, CultureInfo.InvariantCulture);
    }

    public sealed class DTShort : OMDataType
    {
        internal DTShort(TypeDef def) : base(def) { }

        public static bool IsOfType(OMDataType dataType) => dataType is DTShort;

        public static DTShort Upcast(OMDataType dataType) => (DTShort)dataType;

        public bool IsCorrect(short value) => Check(value.ToString(CultureInfo.InvariantCulture));

        public void Assign(short value) => Text = value.ToString(CultureInfo.InvariantCulture);

        public short Value() => Text == null ? (short)0 : short.Parse(Text, CultureInfo.InvariantCulture);
    }

    public sealed class DTChar : OMDataType
    {
        internal DTChar(TypeDef def) : base(def) { }

        public static bool IsOfType(OMDataType dataType) => dataType is DTChar;

        public static DTChar Upcast(OMDataType dataType) => (DTChar)dataType;

        public void Assign(sbyte value) => Text = ((char)value).ToString();

        public sbyte Value() => Text == null ? (sbyte)0 : (sbyte)Text[0];
    }

    public class DTDate : OMDataType
    {
        internal DTDate(TypeDef def) : base(def) { }

        public static bool IsOfType(OMDataType dataType) => dataType is DTDate;

        public static DTDate Upcast(OMDataType dataType) => (DTDate)dataType;

        public void Assign(DateTime value) => Text = value.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);

        public DateTime Value() => Text == null ? default(DateTime) : DateTime.ParseExact(Text, "dd.MM.yyyy", CultureInfo.InvariantCulture);
    }

    /// <summary>A calendar date of the engine's own date class.</summary>
    public sealed class Datum : DTDate
    {
        private Datum() : base(TypeDef.Of(Kind.Date)) { }

        public static Datum CreateInstance() => new Datum();
    }

    public sealed class DTDecimal : OMDataType
    {
        internal DTDecimal(TypeDef def) : base(def) { }

        public static bool IsOfType(OMDataType dataType) => dataType is DTDecimal;

        public static DTDecimal Upcast(OMDataType dataType) => (DTDecimal)dataType;

        public bool IsCorrect(double value) => !double.IsNaN(value) && !double.IsInfinity(value) && Check(value.ToString(CultureInfo.InvariantCulture));

        public void Assign(double value) => Text = value.ToString(CultureInfo.InvariantCulture);

        public double Value() => Text == null ? 0 : double.Parse(Text, CultureInfo.InvariantCulture);
    }

    /// <summary>A truth value: 'J' or 'N'. It is an enumeration of the engine.</summary>
    public sealed class Wahrheit : OMEnumeration
    {
        internal Wahrheit(TypeDef def) : base(def) { }

        public static new bool IsOfType(OMDataType dataType) => dataType is Wahrheit;

        public static new Wahrheit Upcast(OMDataType dataType) => (Wahrheit)dataType;

        public void Assign(sbyte value) => Text = char.ToUpperInvariant((char)value).ToString();

        public sbyte Value() => Text == null ? (sbyte)0 : (sbyte)Text[0];
    }

    /// <summary>A switch: 'X' when on, blank when off. It is an enumeration of the engine.</summary>
    public sealed class Schalter : OMEnumeration
    {
        internal Schalter(TypeDef def) : base(def) { }

        public static new bool IsOfType(OMDataType dataType) => dataType is Schalter;

        public static new Schalter Upcast(OMDataType dataType) => (Schalter)dataType;

        public void Assign(sbyte value) => Text = value != 0 ? "X" : " ";

        public sbyte Value() => Text == null ? (sbyte)0 : (sbyte)Text[0];
    }

    /// <summary>An accounting month, MM/yyyy.</summary>
    public sealed class Abrechnungsdatum : OMDataType
    {
        internal Abrechnungsdatum(TypeDef def) : base(def) { }

        public static Abrechnungsdatum CreateInstance() => new Abrechnungsdatum(TypeDef.Of(Kind.Month));

        public static Abrechnungsdatum CreateInstance(ushort month, ushort year)
        {
            var result = CreateInstance();
            if (month >= 1 && month <= 12 && year >= 1 && year <= 9999)
            {
                result.Assign(new DateTime(year, month, 1));
            }
            return result;
        }

        public static bool IsOfType(OMDataType dataType) => dataType is Abrechnungsdatum;

        public static Abrechnungsdatum Upcast(OMDataType dataType) => (Abrechnungsdatum)dataType;

        public void Assign(DateTime value) => Text = value.ToString("MM/yyyy", CultureInfo.InvariantCulture);

        public DateTime Value() => Text == null ? default(DateTime) : DateTime.ParseExact(Text, "MM/yyyy", CultureInfo.InvariantCulture);
    }

    public sealed class SV_Nummer : OMDataType
    {
        internal SV_Nummer(TypeDef def) : base(def) { }

        public static bool IsOfType(OMDataType dataType) => dataType is SV_Nummer;

        public static SV_Nummer Upcast(OMDataType dataType) => (SV_Nummer)dataType;

        public void Assign(string value) => Text = string.IsNullOrEmpty(value) ? null : value.ToUpperInvariant();
    }

    /// <summary>The source of a master-data change, written into the data path with each saved object.</summary>
    public sealed class Aenderungsquelle : IDisposable
    {
        private Aenderungsquelle(EValues value)
        {
            Value = value;
        }

        public enum EValues
        {
            CRW
        }

        internal EValues Value { get; }

        public static Aenderungsquelle CreateInstance(EValues value) => new Aenderungsquelle(value);

        public void Dispose()
        {
        }
    }
}
