/*
 * The host's JSON: a request body fills the resource object of the route (properties by name,
 * dates as yyyy-MM-dd, arrays of resources for batches), and result objects are written with the
 * names of their data members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Torderel.Connect.Contracts;

namespace ConnectHost
{
    public static class Json
    {
        /// <summary>Sets the body's properties on the target and gives the names written, as the body names them where the target has no such property.</summary>
        public static IList<string> Fill(object target, string body)
        {
            // The document is disposed on leaving the block, so Fill must copy every value out of
            // its elements first, which Read does.
            using (var document = JsonDocument.Parse(body))
            {
                return Fill(target, document.RootElement);
            }
        }

        public static string Write(IEnumerable<object> values)
        {
            using (var stream = new MemoryStream())
            {
                // Disposing the writer flushes it, so the stream is read only after the inner
                // block; relaxed escaping leaves non-ASCII letters unescaped.
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(writer, values);
                }

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        private static IList<string> Fill(object target, JsonElement json)
        {
            var names = new List<string>();
            foreach (var member in json.EnumerateObject())
            {
                // Names match ignoring case, so a body member "name" fills property Name and
                // records "Name". An unknown member is recorded as spelled and sets nothing.
                var property = target.GetType().GetProperty(member.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                names.Add(property?.Name ?? member.Name);
                property?.SetValue(target, Read(member.Value, property.PropertyType));
            }

            return names;
        }

        private static object Read(JsonElement json, Type type)
        {
            // Nullable targets are handled through their underlying type, and a JSON null gives
            // null for any target.
            var plainType = Nullable.GetUnderlyingType(type) ?? type;
            if (json.ValueKind == JsonValueKind.Null)
            {
                return null;
            }

            if (plainType == typeof(Date))
            {
                // A date must be a four-digit year, a month and a day joined by dashes; any other
                // form throws FormatException.
                return (Date)DateTime.ParseExact(json.GetString(), "yyyy-MM-dd", CultureInfo.InvariantCulture);
            }

            if (plainType.IsArray)
            {
                var items = json.EnumerateArray().Select(item => Read(item, plainType.GetElementType())).ToList();
                // The array is created with the declared element type so that it can be assigned
                // to the property; a list of plain objects could not be.
                var array = Array.CreateInstance(plainType.GetElementType(), items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }

                return array;
            }

            // Other classes need a public parameterless constructor and are filled member by
            // member, like the body itself.
            if (plainType.IsClass && plainType != typeof(string))
            {
                var item = Activator.CreateInstance(plainType);
                Fill(item, json);
                return item;
            }

            // Numbers, booleans, strings and other values go through JsonSerializer with the
            // declared type, so a nullable int accepts a number.
            return JsonSerializer.Deserialize(json.GetRawText(), type);
        }

        private static void Write(Utf8JsonWriter writer, object value)
        {
            if (value == null)
            {
                writer.WriteNullValue();
            }
            else if (value is Date || value is string || value is Enum || value is char)
            {
                // Date, string, enum and char are written as their ToString text. This branch
                // comes before the IEnumerable one because a string is enumerable and would
                // otherwise come out as an array of characters.
                writer.WriteStringValue(value.ToString());
            }
            else if (value is IEnumerable)
            {
                writer.WriteStartArray();
                foreach (var item in (IEnumerable)value)
                {
                    Write(writer, item);
                }

                writer.WriteEndArray();
            }
            else if (value.GetType().IsDefined(typeof(DataContractAttribute), false))
            {
                // Only properties carrying [DataMember] are written, under the member's Name where
                // given, else under the property name.
                writer.WriteStartObject();
                foreach (var property in value.GetType().GetProperties())
                {
                    var member = property.GetCustomAttribute<DataMemberAttribute>();
                    if (member != null)
                    {
                        writer.WritePropertyName(member.Name ?? property.Name);
                        Write(writer, property.GetValue(value));
                    }
                }

                writer.WriteEndObject();
            }
            else
            {
                // Anything else is serialized by its runtime type.
                JsonSerializer.Serialize(writer, value, value.GetType());
            }
        }
    }
}
