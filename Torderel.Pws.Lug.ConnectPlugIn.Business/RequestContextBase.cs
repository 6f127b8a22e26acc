/*
 * Base for request contexts. It holds the generic-extensions facade and a per-instance bag of
 * arbitrary objects keyed by string. Reading an unknown key returns null instead of throwing, so a
 * missing entry looks the same as one stored as null. Writing adds a new entry or overwrites an
 * existing one.
 */
using System.Collections.Generic;
using Torderel.Connect.Contracts;
using Torderel.Framework;
using Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.MOFL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal abstract class RequestContextBase
    {
        /// <summary>
        /// Each context instance gets its own dictionary, so values never carry over between
        /// requests.
        /// </summary>
        private readonly IDictionary<string, object> customAttributes = new Dictionary<string, object>();

        /// <summary>
        /// Only derived classes can assign the facade.
        /// </summary>
        public GenericExtensionsFacade ExtensionsFacade { get; protected set; }

        /// <summary>
        /// Allows to retrieve/store a generic object with the specified <paramref name="key"/> from/in the <see cref="RequestContext"/>.
        /// Generally valid keys can be specified in the class <see cref="GenericExtensions.GenericKeyConstants"/>.
        /// </summary>
        /// <param name="key">The key of the attribute. Predefined generic keys can be taken from <see cref="GenericExtensions.GenericKeyConstants"/></param>
        /// <returns>Custom attribute</returns>
        public object this[string key]
        {
            get
            {
                if (customAttributes.TryGetValue(key, out var value))
                    return value;
                return null;
            }

            set
            {
                // The indexer setter replaces any existing value, whereas Add would throw on a
                // duplicate key.
                customAttributes[key] = value;
            }
        }
    }
}
