/*
 * Stand-in for the payroll engine's STIM metadata: loads the metadata file shipped in this
 * project (metadata.json: program code, data-type classes, pers-agg classes with their
 * attributes) and links it into one tree of groups, one group per pers-agg.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Torderel.Pws.Lug.Wrap.MOFL
{
    internal sealed class StimModel
    {
        [JsonInclude, JsonPropertyName("program")]
        internal string Program { get; private set; }

        [JsonInclude, JsonPropertyName("types")]
        internal List<TypeDef> TypeList { get; private set; }

        [JsonInclude, JsonPropertyName("persAggs")]
        internal List<StimMetaPersagg> PersAggs { get; private set; }

        internal Dictionary<int, TypeDef> Types { get; private set; }

        internal StimMetaGroup Root { get; } = new StimMetaGroup(null);

        internal static StimModel Load()
        {
            using (var stream = typeof(StimModel).Assembly.GetManifestResourceStream("metadata.json"))
            {
                var model = JsonSerializer.Deserialize<StimModel>(stream);
                model.Link();
                return model;
            }
        }

        internal StimMetaPersagg PersAgg(int classId) => PersAggs.FirstOrDefault(p => p.ClassId == classId);

        private void Link()
        {
            Types = TypeList.ToDictionary(t => t.ClassId);
            var groups = new Dictionary<string, StimMetaGroup>();
            foreach (var persAgg in PersAggs)
            {
                var group = new StimMetaGroup(persAgg);
                persAgg.OwnerGroup = group;
                groups.Add(persAgg.Name, group);
                foreach (var attribute in persAgg.Attrs)
                {
                    Link(attribute, persAgg, null);
                    group.Attributes.Add(attribute);
                }
                persAgg.KeyAttributes.AddRange(persAgg.Keys.Select(k => persAgg.Attrs.First(a => a.FieldId == k)));
                if (!persAgg.Paths.ContainsKey("objectId"))
                {
                    persAgg.Paths.Add("objectId", StimMetaAttribute.ObjectId(persAgg.Name));
                }
            }
            foreach (var persAgg in PersAggs)
            {
                (persAgg.In == null ? Root : groups[persAgg.In]).Groups.Add(groups[persAgg.Name]);
            }
        }

        private void Link(StimMetaAttribute attribute, StimMetaPersagg persAgg, StimMetaAttribute owner)
        {
            TypeDef def;
            Types.TryGetValue(attribute.AttributeClassId, out def);
            attribute.Def = def;
            attribute.Owner = owner;
            attribute.Group = persAgg.OwnerGroup;
            attribute.AttriplexRoot = persAgg.Name;
            attribute.AttributeName = owner == null ? attribute.Attriplex : owner.AttributeName + "/" + attribute.Attriplex;
            attribute.Path = owner != null && owner.AttributeType == StimMetaAttribute.EAttributeType.eConnectionAttribute
                ? attribute.Attriplex + " von " + owner.Path
                : attribute.Attriplex;
            attribute.Storage = attribute.As ?? attribute.Path;
            var historyGroup = owner;
            while (historyGroup != null && historyGroup.AttributeType != StimMetaAttribute.EAttributeType.HIST_GRP_TYP)
            {
                historyGroup = historyGroup.Owner;
            }
            (historyGroup == null ? persAgg.Paths : historyGroup.RowPaths)[attribute.Path] = attribute;
            foreach (var sub in attribute.Subs)
            {
                Link(sub, persAgg, attribute);
            }
        }
    }
}
