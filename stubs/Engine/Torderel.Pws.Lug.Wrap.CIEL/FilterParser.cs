/*
 * Stand-in for the payroll engine's result-set filters: parses a filter text such as
 * "(MDT_Nr = '1') und (Austritt = '' oder Austritt >= '01.05.2026')" into a test of one object.
 * Attribute names are paths of the pers-agg ("a von b" allowed), values are quoted with ' or "
 * (a doubled quote stands for itself), operators are = <> >= <= < >, joined by "und" and "oder"
 * with parentheses. Values compare by the attribute's data type, so dates and months compare as
 * dates; an empty value stands for undefined.
 */
using System;
using System.Text;
using Torderel.Pws.Lug.Wrap.MOFL;

namespace Torderel.Pws.Lug.Wrap.CIEL
{
    internal sealed class FilterParser
    {
        private readonly string text;
        private readonly StimMetaPersagg persAgg;
        private int position;
        private char kind;
        private string token;

        private FilterParser(string text, StimMetaPersagg persAgg)
        {
            this.text = text;
            this.persAgg = persAgg;
        }

        /// <summary>Throws FormatException for a text that is no filter of the pers-agg.</summary>
        internal static Func<Instance, bool> Compile(string text, StimMetaPersagg persAgg)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return i => true;
            }
            var parser = new FilterParser(text, persAgg);
            parser.Read();
            var result = parser.Or();
            if (parser.kind != 'e')
            {
                throw parser.Error("unexpected '" + parser.token + "'");
            }
            return result;
        }

        private Func<Instance, bool> Or() => Joined("oder", And, (a, b) => i => a(i) || b(i));

        private Func<Instance, bool> And() => Joined("und", Primary, (a, b) => i => a(i) && b(i));

        private Func<Instance, bool> Joined(string keyword, Func<Func<Instance, bool>> operand,
            Func<Func<Instance, bool>, Func<Instance, bool>, Func<Instance, bool>> join)
        {
            var left = operand();
            while (IsWord(keyword))
            {
                Read();
                left = join(left, operand());
            }
            return left;
        }

        private Func<Instance, bool> Primary()
        {
            if (kind == '(')
            {
                Read();
                var inner = Or();
                Expect(')');
                return inner;
            }
            var name = Expect('w');
            while (IsWord("von"))
            {
                Read();
                name += " von " + Expect('w');
            }
            var op = Expect('o');
            var literal = Expect('l');
            StimMetaAttribute attribute;
            string canonical;
            if (!persAgg.Paths.TryGetValue(name, out attribute) || attribute.Def == null)
            {
                throw Error("'" + name + "' is no attribute of " + persAgg.Name);
            }
            if (!attribute.Def.TryParse(literal, out canonical))
            {
                throw Error("'" + literal + "' is no value of " + name);
            }
            var key = attribute.Def.Key(canonical);
            return i => Holds(op, TypeDef.Compare(attribute.Def.Key(i.Get(attribute)), key), i.Get(attribute) != null && key != null);
        }

        private static bool Holds(string op, int comparison, bool bothDefined)
        {
            switch (op)
            {
                case "=": return comparison == 0;
                case "<>": return comparison != 0;
                case ">=": return bothDefined && comparison >= 0;
                case "<=": return bothDefined && comparison <= 0;
                case ">": return bothDefined && comparison > 0;
                default: return bothDefined && comparison < 0;
            }
        }

        private bool IsWord(string word) => kind == 'w' && token == word;

        private string Expect(char expected)
        {
            if (kind != expected)
            {
                throw Error("unexpected " + (kind == 'e' ? "end" : "'" + token + "'"));
            }
            var result = token;
            Read();
            return result;
        }

        private FormatException Error(string reason) => new FormatException("Filter \"" + text + "\": " + reason + ".");

        /// <summary>Reads the next token: w(ord), o(perator), l(iteral), ( ) or e(nd).</summary>
        private void Read()
        {
            while (position < text.Length && char.IsWhiteSpace(text[position]))
            {
                position++;
            }
            if (position >= text.Length)
            {
                kind = 'e';
                token = string.Empty;
                return;
            }
            var c = text[position];
            if (c == '(' || c == ')')
            {
                kind = c;
                token = c.ToString();
                position++;
            }
            else if (c == '\'' || c == '"')
            {
                var value = new StringBuilder();
                for (position++; ; )
                {
                    if (position >= text.Length)
                    {
                        throw Error("unterminated value");
                    }
                    if (text[position] != c)
                    {
                        value.Append(text[position++]);
                    }
                    else if (position + 1 < text.Length && text[position + 1] == c)
                    {
                        value.Append(c);
                        position += 2;
                    }
                    else
                    {
                        position++;
                        break;
                    }
                }
                kind = 'l';
                token = value.ToString();
            }
            else if ("=<>".IndexOf(c) >= 0)
            {
                var two = position + 1 < text.Length ? text.Substring(position, 2) : null;
                token = two == "<>" || two == ">=" || two == "<=" ? two : c.ToString();
                kind = 'o';
                position += token.Length;
            }
            else if (char.IsLetterOrDigit(c) || c == '_')
            {
                var start = position;
                while (position < text.Length && (char.IsLetterOrDigit(text[position]) || text[position] == '_'))
                {
                    position++;
                }
                kind = 'w';
                token = text.Substring(start, position - start);
            }
            else
            {
                throw Error("unexpected '" + c + "'");
            }
        }
    }
}
