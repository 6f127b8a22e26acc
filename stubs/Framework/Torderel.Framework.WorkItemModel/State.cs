/*
 * Stand-in for the framework's work-item state: values by key; an unknown key reads as null.
 */
using System.Collections.Generic;

namespace Torderel.Framework.WorkItemModel
{
    public class State
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public object this[string key]
        {
            get
            {
                object value;
                return this.values.TryGetValue(key, out value) ? value : null;
            }

            set
            {
                this.values[key] = value;
            }
        }
    }
}
