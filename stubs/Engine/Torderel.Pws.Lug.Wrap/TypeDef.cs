/*
 * Stand-in for the payroll engine: one data-type class of the object model (text, numbers, dates,
 * accounting months, truth values, switches, enumerations, object ids, social security numbers),
 * read from the metadata file. It parses a value's OFL text into its canonical text, checks it
 * against length, digits, range and enumeration values, gives a typed key for comparing and
 * sorting, and makes the wrapper object for the class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.Wrap
{
    /// <summary>
    /// Turns raw text into canonical text with TryParse, where empty text becomes null and counts
    /// as success, so IsValid, Key and Create all expect that canonical form: IsValid re-reads
    /// numbers with double.Parse, and Key reads dates with one exact pattern. For example, a
    /// Decimal input of 1e3 becomes 1000, passes any Min and Max that include 1000, and keys as
    /// decimal 1000. Of hands out one shared TypeDef per kind with only its kind set, made on first
    /// request under a lock. Compare puts null keys first, orders strings ordinally and orders
    /// other keys by their own CompareTo.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    internal enum Kind
    {
        String, Long, Short, Char, Decimal, Date, Month, Bool, Switch, Enum, ObjectId, SvNumber
    }

    internal sealed class TypeDef
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        private static readonly Dictionary<Kind, TypeDef> Builtins = new Dictionary<Kind, TypeDef>();

        [JsonPropertyName("id")]
        public int ClassId { get; set; }

        [JsonPropertyName("kind")]
        public Kind Kind { get; set; }

        [JsonPropertyName("len")]
        public int Length { get; set; }

        [JsonPropertyName("digits")]
        public bool Digits { get; set; }

        [JsonPropertyName("min")]
        public double? Min { get; set; }

        [JsonPropertyName("max")]
        public double? Max { get; set; }

        /// <summary>Enumeration codes with their texts, in the engine's order.</summary>
        [JsonPropertyName("values")]
        public Dictionary<string, string> Values { get; set; }

        internal static TypeDef Of(Kind kind)
        {
            lock (Builtins)
            {
                TypeDef def;
                if (!Builtins.TryGetValue(kind, out def))
                {
                    Builtins[kind] = def = new TypeDef { Kind = kind };
                }
                return def;
            }
        }

        /// <summary>Empty text is undefined (null); false when the text is no value of this kind.</summary>
        internal bool TryParse(string text, out string canonical)
        {
            canonical = null;
            if (string.IsNullOrEmpty(text))
            {
                return true;
            }
            switch (Kind)
            {
                case Kind.Long:
                    int l;
                    return Set(int.TryParse(text, NumberStyles.Integer, Inv, out l), l.ToString(Inv), out canonical);
                case Kind.Short:
                    short s;
                    return Set(short.TryParse(text, NumberStyles.Integer, Inv, out s), s.ToString(Inv), out canonical);
                case Kind.Decimal:
                    double d;
                    return Set(double.TryParse(text, NumberStyles.Float, Inv, out d) && !double.IsInfinity(d) && !double.IsNaN(d), d.ToString(Inv), out canonical);
                case Kind.Date:
                    DateTime date;
                    return Set(DateTime.TryParseExact(text, new[] { "dd.MM.yyyy", "d.M.yyyy" }, Inv, DateTimeStyles.None, out date), date.ToString("dd.MM.yyyy", Inv), out canonical);
                case Kind.Month:
                    DateTime month;
                    return Set(DateTime.TryParseExact(text, new[] { "MM/yyyy", "M/yyyy" }, Inv, DateTimeStyles.None, out month), month.ToString("MM/yyyy", Inv), out canonical);
                case Kind.Char:
                    return Set(text.Length == 1, text, out canonical);
                case Kind.Bool:
                    var b = text.ToUpperInvariant();
                    return Set(b == "J" || b == "N", b, out canonical);
                case Kind.Switch:
                    var x = text.ToUpperInvariant();
                    return Set(x == "X" || x == " ", x, out canonical);
                case Kind.ObjectId:
                    // Also the counter alone: the id by which the API names an object (business-root 4.1, ValidateField).
                    return Set(text.All(char.IsDigit), text, out canonical);
                case Kind.SvNumber:
                    return Set(true, text.ToUpperInvariant(), out canonical);
                default:
                    return Set(true, text, out canonical);
            }
        }

        private static bool Set(bool ok, string value, out string canonical)
        {
            canonical = ok ? value : null;
            return ok;
        }

        /// <summary>Checks a canonical text against the class's constraints.</summary>
        internal bool IsValid(string canonical)
        {
            if (canonical == null)
            {
                return true;
            }
            switch (Kind)
            {
                case Kind.String:
                    return (Length == 0 || canonical.Length <= Length) && (!Digits || canonical.All(char.IsDigit));
                case Kind.Long:
                case Kind.Short:
                case Kind.Decimal:
                    var n = double.Parse(canonical, Inv);
                    return (Min == null || n >= Min) && (Max == null || n <= Max);
                case Kind.Enum:
                    return Values != null && Values.ContainsKey(canonical);
                case Kind.SvNumber:
                    return Regex.IsMatch(canonical, @"^\d{8}[A-Z]\d{3}$");
                default:
                    return true;
            }
        }

        /// <summary>The value to compare and sort by; null for undefined.</summary>
        internal IComparable Key(string canonical)
        {
            if (canonical == null)
            {
                return null;
            }
            switch (Kind)
            {
                case Kind.Long:
                case Kind.Short:
                case Kind.Decimal:
                case Kind.ObjectId:
                    return decimal.Parse(canonical, NumberStyles.Float, Inv);
                case Kind.Date:
                    return DateTime.ParseExact(canonical, "dd.MM.yyyy", Inv);
                case Kind.Month:
                    return DateTime.ParseExact(canonical, "MM/yyyy", Inv);
                default:
                    return canonical;
            }
        }

        /// <summary>Orders two keys; undefined comes first, texts compare ordinally.</summary>
        internal static int Compare(IComparable a, IComparable b)
        {
            if (a == null || b == null)
            {
                return a == null ? (b == null ? 0 : -1) : 1;
            }
            var sa = a as string;
            return sa != null ? string.CompareOrdinal(sa, (string)b) : a.CompareTo(b);
        }

        /// <summary>The wrapper object of this class holding the given canonical text.</summary>
        internal OMDataType Create(string canonical)
        {
            OMDataType result;
            switch (Kind)
            {
                case Kind.String: result = new DTString(this); break;
                case Kind.Long: result = new DTLong(this); break;
                case Kind.Short: result = new DTShort(this); break;
                case Kind.Char: result = new DTChar(this); break;
                case Kind.Decimal: result = new DTDecimal(this); break;
                case Kind.Date: result = new DTDate(this); break;
                case Kind.Month: result = new Abrechnungsdatum(this); break;
                case Kind.Bool: result = new Wahrheit(this); break;
                case Kind.Switch: result = new Schalter(this); break;
                case Kind.Enum: result = new OMEnumeration(this); break;
                case Kind.ObjectId: result = new OMObjectId(this); break;
                default: result = new SV_Nummer(this); break;
            }
            result.Text = canonical;
            return result;
        }
    }
}
