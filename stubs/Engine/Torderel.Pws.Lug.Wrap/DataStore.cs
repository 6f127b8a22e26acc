/*
 * Stand-in for the payroll engine's object store: a data path is a folder holding one plain data
 * file (lugdata.json) with every object of the path: its object id, class, parent, attribute
 * values as OFL texts, history rows and last change source. The file is read when the path is
 * opened and written back when a save or delete is committed; a transaction buffers them until
 * it ends and drops them when it is disposed unended.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Unicode;
using Torderel.Pws.Lug.Wrap.MOFL;

namespace Torderel.Pws.Lug.Wrap
{
    internal sealed class Instance
    {
        [JsonPropertyName("id")]
        public string Id { get; set; }

        [JsonPropertyName("class")]
        public int Class { get; set; }

        [JsonPropertyName("parent")]
        public string Parent { get; set; }

        [JsonPropertyName("source")]
        public string Source { get; set; }

        [JsonPropertyName("values")]
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        /// <summary>History groups by their Attriplex: rows valid from a month, ordered by it.</summary>
        [JsonPropertyName("hist")]
        public Dictionary<string, List<HistRow>> Hist { get; set; }

        internal string Get(StimMetaAttribute attribute)
        {
            string value;
            return attribute.Storage == "objectId" ? Id : Values.TryGetValue(attribute.Storage, out value) ? value : null;
        }

        internal void Set(StimMetaAttribute attribute, string canonical)
        {
            if (canonical == null)
            {
                Values.Remove(attribute.Storage);
            }
            else
            {
                Values[attribute.Storage] = canonical;
            }
        }

        internal Instance Clone()
        {
            return new Instance
            {
                Id = Id, Class = Class, Parent = Parent, Source = Source,
                Values = new Dictionary<string, string>(Values),
                Hist = Hist?.ToDictionary(h => h.Key, h => h.Value.Select(r => r.Clone()).ToList())
            };
        }
    }

    internal sealed class HistRow
    {
        [JsonPropertyName("from")]
        public string From { get; set; }

        [JsonPropertyName("values")]
        public Dictionary<string, string> Values { get; set; } = new Dictionary<string, string>();

        internal HistRow Clone() => new HistRow { From = From, Values = new Dictionary<string, string>(Values) };
    }

    internal sealed class DataStore
    {
        internal const string FileName = "lugdata.json";

        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            WriteIndented = true,
            Encoder = JavaScriptEncoder.Create(UnicodeRanges.All),
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
        };

        /// <summary>Saved and deleted objects (null) not yet committed.</summary>
        private readonly Dictionary<string, Instance> pending = new Dictionary<string, Instance>();

        private string file;
        private Dictionary<string, Instance> objects;
        private long nextId;
        private int depth;

        private sealed class Content
        {
            [JsonPropertyName("nextId")]
            public long NextId { get; set; }

            [JsonPropertyName("objects")]
            public List<Instance> Objects { get; set; } = new List<Instance>();
        }

        internal static string ObjectId(string client, long counter)
        {
            return client + counter.ToString("D12", CultureInfo.InvariantCulture);
        }

        internal static DataStore Load(string path)
        {
            var file = string.IsNullOrEmpty(path) ? null : Path.Combine(path, FileName);
            if (file == null || !File.Exists(file))
            {
                throw new NativeLugException("Data path not found", "'" + path + "' holds no " + FileName + ".", nameof(Load), nameof(DataStore));
            }
            var content = JsonSerializer.Deserialize<Content>(File.ReadAllText(file));
            return new DataStore
            {
                file = file,
                nextId = content.NextId,
                objects = content.Objects.ToDictionary(o => o.Id)
            };
        }

        internal Instance Get(string id)
        {
            Instance instance;
            return id == null ? null : pending.TryGetValue(id, out instance) ? instance : objects.TryGetValue(id, out instance) ? instance : null;
        }

        internal IEnumerable<Instance> All()
        {
            return objects.Keys.Concat(pending.Keys.Where(k => !objects.ContainsKey(k))).Select(Get).Where(i => i != null).ToList();
        }

        internal bool IsBelow(Instance instance, string ancestorId)
        {
            for (var parent = Get(instance.Parent); parent != null; parent = Get(parent.Parent))
            {
                if (parent.Id == ancestorId)
                {
                    return true;
                }
            }
            return false;
        }

        internal string NewId(string client) => ObjectId(client, ++nextId);

        internal void Put(Instance instance)
        {
            instance = instance.Clone();
            instance.Source = LugEngine.ChangeSource ?? instance.Source;
            pending[instance.Id] = instance;
            CommitUnlessBegun();
        }

        /// <summary>Deletes the object and every object below it.</summary>
        internal void Remove(string id)
        {
            foreach (var below in All().Where(i => IsBelow(i, id)))
            {
                pending[below.Id] = null;
            }
            pending[id] = null;
            CommitUnlessBegun();
        }

        internal void Begin() => depth++;

        internal void End()
        {
            if (depth > 0 && --depth == 0)
            {
                Commit();
            }
        }

        internal void Rollback()
        {
            depth = 0;
            pending.Clear();
        }

        private void CommitUnlessBegun()
        {
            if (depth == 0)
            {
                Commit();
            }
        }

        private void Commit()
        {
            foreach (var change in pending)
            {
                if (change.Value == null)
                {
                    objects.Remove(change.Key);
                }
                else
                {
                    objects[change.Key] = change.Value;
                }
            }
            pending.Clear();
            var content = new Content { NextId = nextId, Objects = objects.Values.ToList() };
            File.WriteAllText(file, JsonSerializer.Serialize(content, Options));
        }
    }
}
