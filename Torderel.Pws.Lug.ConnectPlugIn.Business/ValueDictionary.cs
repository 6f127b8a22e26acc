/*
 * Maps field IDs to incoming values and keeps a parallel map from the same IDs to field names,
 * which is used in error messages. Add and RemoveElement keep both maps in step.
 */
using System.Collections;
using System.Collections.Generic;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal sealed class ValueDictionary : IEnumerable<KeyValuePair<int, object>>
    {
        private readonly Dictionary<int, object> valueDictionary;
        private readonly Dictionary<int, string> reverseFieldIdLookup;

        public ValueDictionary()
        {
            valueDictionary = new Dictionary<int, object>();
            reverseFieldIdLookup = new Dictionary<int, string>();
        }

        public void Add(int key, object value, string fieldName)
        {
            // A duplicate key throws here, before the name map is touched, so both maps stay
            // consistent.
            valueDictionary.Add(key, value);
            reverseFieldIdLookup.Add(key, fieldName);
        }

        public void Add(FieldIdentifier key, object value, string fieldName) => Add((int)key, value, fieldName);

        public bool TryGetValue(int key, out object value)
        {
            return valueDictionary.TryGetValue(key, out value);
        }

        public string GetFieldName(int key)
        {
            string result;

            if (!reverseFieldIdLookup.TryGetValue(key, out result))
            {
                // Null when no name was recorded.
                return null;
            }

            return result;
        }

        public object this[int key]
        {
            // Throws KeyNotFoundException for a missing key; TryGetValue avoids that.
            get { return valueDictionary[key]; }
        }

        public bool ContainsKey(int key)
        {
            return valueDictionary.ContainsKey(key);
        }

        public IEnumerator<KeyValuePair<int, object>> GetEnumerator()
        {
            return valueDictionary.GetEnumerator();
        }

        public bool RemoveElement(int key)
        {
            // The name is removed as well; the result reports only whether a value was removed.
            reverseFieldIdLookup.Remove(key);
            return valueDictionary.Remove(key);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
