/*
 * Reads a package's CSV data stream as a data reader shaped after its target table, ready for a
 * bulk copy by ordinal: the reader has the table's columns, in the table's order and of its types.
 * CSV here: UTF-8, fields separated by ';', a field in double quotes may hold ';', line breaks and
 * doubled quotes; an empty field without quotes is NULL, "" is an empty text. Numbers and dates
 * are read in the given format (invariant when none is given), bit columns as 0/1 or true/false,
 * binary columns as Base64. Packages from metadata version 2.0 on start with a headline naming the
 * columns, older ones do not: a first line whose every field names a column of the table is taken
 * as the headline, and the fields are then matched to the columns by name (columns it does not
 * name stay NULL); otherwise the fields go to the columns in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Torderel.Framework.Diagnostics;
using Torderel.Pws.Lug.Bazi.Data;

namespace Torderel.Pws.Lug.Bazi.Framework.Collections
{
    /// <summary>
    /// ReadCsv asks the target table for its column names and CLR types with a query that matches
    /// no rows, then wraps the stream in a CsvDataReader built on those columns. Each reader is
    /// kept so that disposing this object disposes every reader handed out, along with their
    /// streams. ReadRecord is the tokenizer. CsvDataReader reads one record ahead in its
    /// constructor to decide whether it is a headline, maps table columns to field positions, and
    /// converts each record to typed values in Read. ReadCsv needs an open connection, and the
    /// readers stay usable until this object is disposed.
    /// </summary>
    internal class DataReader2StreamBase : IDisposable
    {
        private const char Separator = ';';

        /// <summary>
        /// Readers are collected here, not disposed by ReadCsv, because a bulk copy consumes them
        /// after ReadCsv returns.
        /// </summary>
        private readonly List<IDisposable> readers = new List<IDisposable>();

        public DbDataReader ReadCsv(Stream stream, SqlConnection connection, IFormatProvider formatProvider, string database, string schema, string tableName)
        {
            Guard.ArgumentNotNull(stream, nameof(stream));
            Guard.ArgumentNotNull(connection, nameof(connection));

            var names = new List<string>();
            var types = new List<Type>();
            var entityName = DatabaseUtilities.GenerateDatabaseEntityName(schema, tableName);
            // "where 1 = 0" returns no rows, but its result schema still gives every column's name
            // and CLR type in table order; these define the reader's ordinals.
            using (var command = new SqlCommand(DatabaseUtilities.GenerateSelectCommand(entityName) + " where 1 = 0", connection))
            using (var shape = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                for (var i = 0; i < shape.FieldCount; i++)
                {
                    names.Add(shape.GetName(i));
                    types.Add(shape.GetFieldType(i));
                }
            }

            // The database name only goes into error messages; a null format provider falls back
            // to the invariant culture.
            var reader = new CsvDataReader(new StreamReader(stream, Encoding.UTF8), names.ToArray(), types.ToArray(), formatProvider ?? CultureInfo.InvariantCulture, database + "." + entityName);
            this.readers.Add(reader);
            return reader;
        }

        public void Dispose()
        {
            this.readers.ForEach(r => r.Dispose());
            this.readers.Clear();
        }

        /// <summary>
        /// One record of CSV, or null at the end. A field is null when it was empty without quotes.
        /// </summary>
        private static List<string> ReadRecord(TextReader reader)
        {
            // The first character is read before the loop so that the end of the data gives null;
            // data ending right after '\n' therefore yields no extra empty record.
            var c = reader.Read();
            if (c < 0)
            {
                return null;
            }

            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false, inQuotes = false;
            for (; ; c = reader.Read())
            {
                if (inQuotes)
                {
                    if (c < 0)
                    {
                        // An unclosed quote is an error rather than a silently truncated field.
                        throw new InvalidDataException("The CSV data ends inside a quoted field.");
                    }

                    if (c != '"')
                    {
                        field.Append((char)c);
                    }
                    else if (reader.Peek() == '"')
                    {
                        // A doubled quote inside quotes gives one quote, so "a""b" becomes a"b.
                        field.Append((char)reader.Read());
                    }
                    else
                    {
                        // Characters after the closing quote are appended as unquoted text, so
                        // "ab"cd reads as abcd.
                        inQuotes = false;
                    }
                }
                else if (c == '"')
                {
                    // Setting quoted lets "" become an empty string rather than null.
                    inQuotes = quoted = true;
                }
                else if (c == Separator || c == '\n' || c < 0)
                {
                    fields.Add(quoted || field.Length > 0 ? field.ToString() : null);
                    field.Clear();
                    quoted = false;
                    // Both '\n' and the end of data end the record, so a last line without a line
                    // break is still returned.
                    if (c != Separator)
                    {
                        return fields;
                    }
                }
                else if (c != '\r')
                {
                    // Outside quotes '\r' is dropped so that CRLF line ends work; inside quotes it
                    // is kept.
                    field.Append((char)c);
                }
            }
        }

        /// <summary>
        /// A forward-only reader with a single result set. Values are converted once in Read, and
        /// the typed getters only cast the stored object, so asking for a different type than the
        /// column's throws InvalidCastException.
        /// </summary>
        private sealed class CsvDataReader : DbDataReader
        {
            private readonly TextReader reader;
            private readonly string[] names;
            private readonly Type[] types;
            private readonly IFormatProvider formatProvider;
            private readonly string source;
            /// <summary>
            /// For table column i, the index of its CSV field, or -1 when a headline does not name
            /// it.
            /// </summary>
            private readonly int[] fieldOfColumn;
            private readonly bool hasRows;
            private bool closed;
            /// <summary>
            /// The record read ahead by the constructor; the first Read returns it.
            /// </summary>
            private List<string> pending;
            private object[] current;
            /// <summary>
            /// Counts every ReadRecord call, including blank lines and the headline, so error
            /// messages give the record's position in the data; a quoted field spanning lines
            /// counts once.
            /// </summary>
            private int line;

            public CsvDataReader(TextReader reader, string[] names, Type[] types, IFormatProvider formatProvider, string source)
            {
                this.reader = reader;
                this.names = names;
                this.types = types;
                this.formatProvider = formatProvider;
                this.source = source;
                this.pending = NextRecord();
                this.fieldOfColumn = Enumerable.Range(0, names.Length).ToArray();
                // Table (Id, Name) with first line "name;ID" is taken as a headline and gives
                // fieldOfColumn [1, 0]; any empty field or unknown name makes it a data record.
                if (this.pending != null && this.pending.All(f => f != null && GetOrdinal(f) >= 0))
                {
                    this.fieldOfColumn = names.Select(n => this.pending.FindIndex(f => string.Equals(f, n, StringComparison.OrdinalIgnoreCase))).ToArray();
                    this.pending = NextRecord();
                }

                // Computed after any headline is consumed, so data holding only a headline has no
                // rows.
                this.hasRows = this.pending != null;
            }

            public override int FieldCount => this.names.Length;

            public override bool HasRows => this.hasRows;

            public override bool IsClosed => this.closed;

            public override int Depth => 0;

            public override int RecordsAffected => -1;

            public override object this[int ordinal] => GetValue(ordinal);

            public override object this[string name] => GetValue(GetOrdinal(name));

            public override bool Read()
            {
                var record = this.pending ?? NextRecord();
                this.pending = null;
                if (record == null)
                {
                    this.current = null;
                    return false;
                }

                // Extra fields are rejected, while missing ones become NULL: with three columns
                // mapped in order the maximum is 2, so a 4-field record throws and a 2-field
                // record leaves the third column NULL.
                if (this.fieldOfColumn.Max() < record.Count - 1)
                {
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Record {0} of the CSV data for {1} has {2} fields, but the table has {3} columns.", this.line, this.source, record.Count, this.names.Length));
                }

                this.current = new object[this.names.Length];
                for (var i = 0; i < this.names.Length; i++)
                {
                    var field = this.fieldOfColumn[i];
                    // A field index of -1 (column not in the headline) or one beyond the record's
                    // fields gives DBNull.
                    this.current[i] = field < 0 || field >= record.Count ? DBNull.Value : Convert(record[field], this.types[i], i);
                }

                return true;
            }

            public override bool NextResult() => false;

            public override string GetName(int ordinal) => this.names[ordinal];

            public override int GetOrdinal(string name) => Array.FindIndex(this.names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));

            public override Type GetFieldType(int ordinal) => this.types[ordinal];

            public override string GetDataTypeName(int ordinal) => this.types[ordinal].Name;

            public override object GetValue(int ordinal) => this.current[ordinal];

            public override int GetValues(object[] values)
            {
                // Copies only as many values as both arrays can hold and returns that count.
                var count = Math.Min(values.Length, this.current.Length);
                Array.Copy(this.current, values, count);
                return count;
            }

            public override bool IsDBNull(int ordinal) => this.current[ordinal] == DBNull.Value;

            public override bool GetBoolean(int ordinal) => (bool)GetValue(ordinal);

            public override byte GetByte(int ordinal) => (byte)GetValue(ordinal);

            public override char GetChar(int ordinal) => GetString(ordinal)[0];

            public override DateTime GetDateTime(int ordinal) => (DateTime)GetValue(ordinal);

            public override decimal GetDecimal(int ordinal) => (decimal)GetValue(ordinal);

            public override double GetDouble(int ordinal) => (double)GetValue(ordinal);

            public override float GetFloat(int ordinal) => (float)GetValue(ordinal);

            public override Guid GetGuid(int ordinal) => (Guid)GetValue(ordinal);

            public override short GetInt16(int ordinal) => (short)GetValue(ordinal);

            public override int GetInt32(int ordinal) => (int)GetValue(ordinal);

            public override long GetInt64(int ordinal) => (long)GetValue(ordinal);

            public override string GetString(int ordinal) => (string)GetValue(ordinal);

            /// <summary>
            /// A null buffer returns the total length; otherwise at most what remains is copied,
            /// for example 10 bytes at offset 8 with length 4 copy 2.
            /// </summary>
            public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => CopyPart((byte[])GetValue(ordinal), dataOffset, buffer, bufferOffset, length);

            public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => CopyPart(GetString(ordinal).ToCharArray(), dataOffset, buffer, bufferOffset, length);

            public override IEnumerator GetEnumerator() => new DbEnumerator(this);

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // This is the StreamReader from ReadCsv, which also closes the caller's
                    // stream.
                    this.reader.Dispose();
                    this.closed = true;
                }

                base.Dispose(disposing);
            }

            private static long CopyPart<T>(T[] data, long dataOffset, T[] buffer, int bufferOffset, int length)
            {
                if (buffer == null)
                {
                    return data.Length;
                }

                var count = (int)Math.Max(0, Math.Min(length, data.Length - dataOffset));
                Array.Copy(data, dataOffset, buffer, bufferOffset, count);
                return count;
            }

            /// <summary>
            /// The next record that is not a blank line, or null at the end.
            /// </summary>
            private List<string> NextRecord()
            {
                List<string> record;
                do
                {
                    record = ReadRecord(this.reader);
                    this.line++;
                }
                while (record != null && record.Count == 1 && record[0] == null);

                return record;
            }

            private object Convert(string text, Type type, int ordinal)
            {
                if (text == null)
                {
                    // An unquoted empty field is NULL for any column type; only "" gives an empty
                    // text.
                    return DBNull.Value;
                }

                try
                {
                    if (type == typeof(string))
                    {
                        return text;
                    }

                    if (type == typeof(bool))
                    {
                        // "1" is true, "0" is false, and any other text goes to bool.Parse, which
                        // accepts true or false in any case and throws FormatException otherwise.
                        return text == "1" || (text != "0" && bool.Parse(text));
                    }

                    if (type == typeof(DateTime))
                    {
                        // RoundtripKind keeps a trailing Z or offset, so such values stay UTC or
                        // local instead of unspecified.
                        return DateTime.Parse(text, this.formatProvider, DateTimeStyles.RoundtripKind);
                    }

                    if (type == typeof(Guid))
                    {
                        return Guid.Parse(text);
                    }

                    if (type == typeof(byte[]))
                    {
                        return System.Convert.FromBase64String(text);
                    }

                    // Numbers and other convertible types are parsed with the reader's format
                    // provider; an out-of-range value such as "300" for a byte raises
                    // OverflowException, which this catch does not wrap.
                    return System.Convert.ChangeType(text, type, this.formatProvider);
                }
                catch (FormatException ex)
                {
                    // Invalid Base64, GUIDs, dates, booleans and number formats are reported with
                    // the record position, the text, the column name and the type.
                    throw new InvalidDataException(string.Format(CultureInfo.InvariantCulture, "Record {0} of the CSV data for {1}: \"{2}\" is no value for the column {3} ({4}).", this.line, this.source, text, this.names[ordinal], type.Name), ex);
                }
            }
        }
    }
}
