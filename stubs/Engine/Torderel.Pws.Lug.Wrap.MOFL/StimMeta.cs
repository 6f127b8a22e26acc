/*
 * Stand-in for the payroll engine's STIM metadata: groups holding pers-agg classes and their
 * attributes (field id, Attriplex, data-type class, kind), key segments, connections with their
 * sub-attributes, and history groups. All of it is read from the metadata file (see StimModel).
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;

namespace Torderel.Pws.Lug.Wrap.MOFL
{
    public sealed class StimMetaGroup
    {
        internal StimMetaGroup(StimMetaPersagg persAgg)
        {
            PersAgg = persAgg;
        }

        internal StimMetaPersagg PersAgg { get; }

        internal List<StimMetaAttribute> Attributes { get; } = new List<StimMetaAttribute>();

        internal List<StimMetaGroup> Groups { get; } = new List<StimMetaGroup>();

        /// <summary>Searches this group's attributes with their sub-attributes, then the groups below; null when absent.</summary>
        public StimMetaAttribute FindAttributeByFieldId(int fieldId)
        {
            return Find(a => a.FieldId == fieldId, true);
        }

        public StimMetaAttribute FindAttributeByAttriplex(string attriplex, bool recursive)
        {
            return Find(a => a.Attriplex == attriplex, recursive);
        }

        public StimMetaPersagg GetMetaPersAgg(string persAggName)
        {
            if (PersAgg != null && PersAgg.Name == persAggName)
            {
                return PersAgg;
            }
            return Groups.Select(g => g.GetMetaPersAgg(persAggName)).FirstOrDefault(p => p != null);
        }

        private StimMetaAttribute Find(System.Func<StimMetaAttribute, bool> match, bool recursive)
        {
            var own = recursive ? Attributes.SelectMany(a => a.SelfAndSubs()) : Attributes;
            return own.FirstOrDefault(match) ?? (recursive ? Groups.Select(g => g.Find(match, true)).FirstOrDefault(a => a != null) : null);
        }
    }

    public sealed class StimMetaPersagg
    {
        [JsonInclude, JsonPropertyName("name")]
        public string Name { get; private set; }

        [JsonInclude, JsonPropertyName("class")]
        public int ClassId { get; private set; }

        [JsonInclude, JsonPropertyName("filter")]
        public string SelectFilter { get; private set; }

        /// <summary>The parent's child set that holds the objects of this class.</summary>
        [JsonInclude, JsonPropertyName("set")]
        public string SetAttriplex { get; private set; }

        public StimMetaGroup OwnerGroup { get; internal set; }

        /// <summary>The pers-agg whose group holds this one.</summary>
        [JsonInclude, JsonPropertyName("in")]
        internal string In { get; private set; }

        /// <summary>For a view: the class whose objects it shows.</summary>
        [JsonInclude, JsonPropertyName("store")]
        internal int Store { get; private set; }

        [JsonInclude, JsonPropertyName("keys")]
        internal List<int> Keys { get; private set; } = new List<int>();

        /// <summary>For a historical class: the field id of each entry's valid-from month.</summary>
        [JsonInclude, JsonPropertyName("ref")]
        internal int RefFieldId { get; private set; }

        [JsonInclude, JsonPropertyName("attrs")]
        internal List<StimMetaAttribute> Attrs { get; private set; } = new List<StimMetaAttribute>();

        internal int StoreClass => Store != 0 ? Store : ClassId;

        /// <summary>Attributes by the path that reads them: Attriplex, or "sub von connection".</summary>
        internal Dictionary<string, StimMetaAttribute> Paths { get; } = new Dictionary<string, StimMetaAttribute>();

        internal List<StimMetaAttribute> KeyAttributes { get; } = new List<StimMetaAttribute>();

        public IEnumerable<StimMetaKeySegment> GetSelectkeySegmentArray()
        {
            return KeyAttributes.Select(a => new StimMetaKeySegment(a.FieldId, a.Attriplex)).ToList();
        }
    }

    public sealed class StimMetaKeySegment
    {
        internal StimMetaKeySegment(int fieldId, string attriplex)
        {
            FieldId = fieldId;
            Attriplex = attriplex;
        }

        public int FieldId { get; }

        public string Attriplex { get; }
    }

    public sealed class StimMetaAttribute
    {
        public enum EAttributeType
        {
            eStandardAttribute,
            eConnectionAttribute,
            eGroupAttribute,
            HIST_GRP_TYP = eGroupAttribute
        }

        [JsonInclude, JsonPropertyName("f")]
        public int FieldId { get; private set; }

        [JsonInclude, JsonPropertyName("a")]
        public string Attriplex { get; private set; }

        [JsonInclude, JsonPropertyName("t")]
        public int AttributeClassId { get; private set; }

        [JsonInclude, JsonPropertyName("k")]
        public EAttributeType AttributeType { get; private set; }

        public string AttriplexRoot { get; internal set; }

        public string AttributeName { get; internal set; }

        /// <summary>The field id of an enumeration attribute; -1 for every other kind, truth values included.</summary>
        public int EnumShortFieldId => Def != null && Def.Kind == Kind.Enum ? FieldId : -1;

        public bool IsEditable => !ReadOnly;

        public IEnumerable<StimMetaAttribute> SubAttributeArray => Subs;

        [JsonInclude, JsonPropertyName("ro")]
        internal bool ReadOnly { get; private set; }

        /// <summary>Must be defined when an object is validated.</summary>
        [JsonInclude, JsonPropertyName("req")]
        internal bool Required { get; private set; }

        /// <summary>The OFL text a new object starts with.</summary>
        [JsonInclude, JsonPropertyName("d")]
        internal string Default { get; private set; }

        /// <summary>A new object gets the next free number of its class.</summary>
        [JsonInclude, JsonPropertyName("auto")]
        internal bool Auto { get; private set; }

        /// <summary>Another Attriplex whose stored value this attribute shares.</summary>
        [JsonInclude, JsonPropertyName("as")]
        internal string As { get; private set; }

        [JsonInclude, JsonPropertyName("subs")]
        internal List<StimMetaAttribute> Subs { get; private set; } = new List<StimMetaAttribute>();

        [JsonInclude, JsonPropertyName("pc")]
        internal string ParentClass { get; private set; }

        [JsonInclude, JsonPropertyName("sa")]
        internal string SetAttriplex { get; private set; }

        [JsonInclude, JsonPropertyName("sc")]
        internal StimMetaConnectionAttribute.ESpecialConnection SpecialConnection { get; private set; }

        [JsonInclude, JsonPropertyName("spec")]
        internal List<StimMetaSpecialAttribute> Specials { get; private set; } = new List<StimMetaSpecialAttribute>();

        internal TypeDef Def { get; set; }

        /// <summary>The path that reads it: Attriplex, or "sub von connection".</summary>
        internal string Path { get; set; }

        /// <summary>The key of its value in a stored object (or in a history row).</summary>
        internal string Storage { get; set; }

        internal StimMetaAttribute Owner { get; set; }

        internal StimMetaGroup Group { get; set; }

        /// <summary>For a history group: its sub-attributes by their path within a row.</summary>
        internal Dictionary<string, StimMetaAttribute> RowPaths { get; } = new Dictionary<string, StimMetaAttribute>();

        public StimMetaAttribute GetOwnerAttribute() => Owner;

        public StimMetaGroup GetOwnerGroup() => Group;

        public object GetWrappedNativeInstance() => this;

        internal static StimMetaAttribute ObjectId(string root)
        {
            return new StimMetaAttribute { Attriplex = "objectId", Path = "objectId", Storage = "objectId", AttriplexRoot = root, Def = TypeDef.Of(Kind.ObjectId) };
        }

        internal IEnumerable<StimMetaAttribute> SelfAndSubs()
        {
            return new[] { this }.Concat(Subs.SelectMany(s => s.SelfAndSubs()));
        }
    }

    public sealed class StimMetaConnectionAttribute
    {
        private StimMetaConnectionAttribute(StimMetaAttribute connection)
        {
            Base = connection;
        }

        public enum ESpecialConnection
        {
            CIL_CTRL_LUG_CONNECT_NONE,
            CIL_CTRL_LUG_CONNECT_IDWITHSELECTION,
            CIL_CTRL_LUG_CONNECT_IDWITHSELECTION_CHANGE,
            CIL_CTRL_LUG_CONNECT_IDWITHSELECTION_CHG,
            CIL_CTRL_LUG_CONNECT_SETSELECTION,
            CIL_CTRL_LUG_CONNECT_SPECIAL_CHG
        }

        public StimMetaAttribute Base { get; }

        public IEnumerable<StimMetaAttribute> SubAttributeArray => Base.Subs;

        public IEnumerable<StimMetaSpecialAttribute> SpecialattributeArray => Base.Specials;

        /// <summary>The pers-agg that owns the connected objects; empty when none.</summary>
        public string ParentClass => Base.ParentClass;

        /// <summary>The attribute of the ParentClass object that gives the owner id.</summary>
        public string SetAttriplex => Base.SetAttriplex;

        public ESpecialConnection SpecialConnection => Base.SpecialConnection;

        public static StimMetaConnectionAttribute CreateInstance(object nativeInstance)
        {
            var attribute = nativeInstance as StimMetaAttribute;
            if (attribute == null || attribute.AttributeType != StimMetaAttribute.EAttributeType.eConnectionAttribute)
            {
                throw new NativeLugException("No connection", "The attribute is no connection.", nameof(CreateInstance), nameof(StimMetaConnectionAttribute));
            }
            return new StimMetaConnectionAttribute(attribute);
        }
    }

    /// <summary>Copies a value into a connection: sub-attribute SrcAttplx2 of attribute SrcAttplx1 goes to DestAttriplex.</summary>
    public sealed class StimMetaSpecialAttribute
    {
        [JsonInclude, JsonPropertyName("src1")]
        public string SrcAttplx1 { get; private set; }

        [JsonInclude, JsonPropertyName("src2")]
        public string SrcAttplx2 { get; private set; }

        [JsonInclude, JsonPropertyName("dest")]
        public string DestAttriplex { get; private set; }
    }
}
