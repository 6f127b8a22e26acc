/*
 * Reads the field-info attributes of the contracts: the engine field behind a resource type or a
 * property, the history attribute of a type and its sub-pers-agg attributes. What a member carries
 * is read once and kept. GetFieldIdForRequestMode picks the field id a request mode uses: delete
 * requests the delete id, creates and updates the write id, reads the read id.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal sealed class LugFieldInfoProvider
    {
        private readonly ConcurrentDictionary<MemberInfo, Attribute[]> attributes = new ConcurrentDictionary<MemberInfo, Attribute[]>();

        public LugFieldInfoAttribute GetLugFieldInfoAttribute(Type type) => Get<LugFieldInfoAttribute>(type).FirstOrDefault();

        public LugFieldInfoAttribute GetLugFieldInfoAttribute(PropertyInfo property) => Get<LugFieldInfoAttribute>(property).FirstOrDefault();

        public LugHistPersAggAttribute GetLugHistPersAggAttribute(Type type) => Get<LugHistPersAggAttribute>(type).FirstOrDefault();

        public IEnumerable<LugSubPersAggAttribute> GetLugSubPersAggAttributes(Type type) => Get<LugSubPersAggAttribute>(type);

        /// <summary>A property is written when it names an engine field and is not read-only.</summary>
        public bool IsWriteable(PropertyInfo property)
        {
            var fieldInfo = GetLugFieldInfoAttribute(property);
            return fieldInfo != null && !fieldInfo.ReadOnly;
        }

        private IEnumerable<T> Get<T>(MemberInfo member) where T : Attribute
        {
            return attributes.GetOrAdd(member, m => Attribute.GetCustomAttributes(m, true)).OfType<T>();
        }
    }

    internal static class LugFieldInfoAttributeExtensions
    {
        public static int GetFieldIdForRequestMode(this LugFieldInfoAttribute fieldInfo, RequestModes requestMode)
        {
            if ((requestMode & RequestModes.Delete) != 0)
            {
                return fieldInfo.DeleteFieldId;
            }
            return (requestMode & RequestModes.CreateOrUpdate) != 0 ? fieldInfo.WriteFieldId : fieldInfo.ReadFieldId;
        }
    }
}
