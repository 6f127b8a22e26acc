/*
 * Stand-in for the payroll engine's object model: object ids ("<client><12 digits>"), the unique
 * id range of a client, enumerations, history key ids, check intensities and transactions.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Torderel.Pws.Lug.Wrap.OM
{
    public sealed class OMObjectId : OMDataType
    {
        internal OMObjectId(TypeDef def)
            : base(def)
        {
        }

        public static OMObjectId CreateInstance()
        {
            return new OMObjectId(TypeDef.Of(Kind.ObjectId));
        }

        public static bool IsOfType(OMDataType dataType) => dataType is OMObjectId;

        public static OMObjectId Upcast(OMDataType dataType) => (OMObjectId)dataType;

        public bool SetFromSQL(string sql)
        {
            return SetFromOFL(sql, true, null);
        }

        public string ConvToSQL() => Text;

        public string ConvToStr() => Text;

        public OMObjectId Assign(OMUniqueId uniqueId)
        {
            Text = uniqueId.Text;
            return this;
        }
    }

    /// <summary>An object id within one client's range: the client number and a 12-digit counter.</summary>
    public sealed class OMUniqueId
    {
        private OMUniqueId(int client, long counter)
        {
            Text = DataStore.ObjectId(client.ToString(CultureInfo.InvariantCulture), counter);
        }

        internal string Text { get; }

        public static OMUniqueId GetMin(int client) => new OMUniqueId(client, 1);

        public static OMUniqueId GetMax(int client) => new OMUniqueId(client, 999999999999);
    }

    public class OMEnumeration : OMDataType
    {
        internal OMEnumeration(TypeDef def)
            : base(def)
        {
        }

        public static bool IsOfType(OMDataType dataType) => dataType is OMEnumeration;

        public static OMEnumeration Upcast(OMDataType dataType) => (OMEnumeration)dataType;

        /// <summary>The class ids of all enumeration classes of the metadata.</summary>
        public static IEnumerable<int> GetEnumerationClassIds()
        {
            return LugEngine.Model.Types.Values.Where(t => t.Kind == Kind.Enum).Select(t => t.ClassId).ToList();
        }

        /// <summary>The codes of this enumeration class with their texts.</summary>
        public IEnumerable<KeyValuePair<string, string>> GetValueTexts()
        {
            return Def.Values ?? new Dictionary<string, string>();
        }
    }

    /// <summary>Names the history key of a pers-agg class for a history selection; each class here has one.</summary>
    public sealed class OMKeyId : OMObject
    {
        private OMKeyId(int classId)
        {
            ClassId = classId;
        }

        internal int ClassId { get; }

        public static OMKeyId CreateInstance(ushort classId, byte index)
        {
            if (LugEngine.Model.PersAgg(classId) == null)
            {
                throw new NativeLugException("Unknown class", "Class " + classId + " is no pers-agg class.", nameof(CreateInstance), nameof(OMKeyId));
            }
            return new OMKeyId(classId);
        }
    }

    public sealed class OMCheckIntensity
    {
        private OMCheckIntensity(ECheckIntensity intensity)
        {
            Intensity = intensity;
        }

        public enum ECheckIntensity
        {
            Default,
            CHECK_CORRECTNESS,
            CIL_WRAP_CHECK_SILENT_ERROR_FRE,
            eBUSINESS,
            MINIMAL,
            NEU_DURCHSUCHBARKEIT_PRUEFEN
        }

        internal ECheckIntensity Intensity { get; }

        /// <summary>Values are checked against their class unless the intensity is minimal.</summary>
        internal bool Checks => Intensity != ECheckIntensity.MINIMAL;

        /// <summary>The silent intensity reports failures by result code only, without messages.</summary>
        internal bool Silent => Intensity == ECheckIntensity.CIL_WRAP_CHECK_SILENT_ERROR_FRE;

        public static OMCheckIntensity CreateInstance(ECheckIntensity intensity) => new OMCheckIntensity(intensity);
    }

    /// <summary>Buffers the saves and deletes made while it is begun; only EndTransaction writes them to the data path.</summary>
    public sealed class OMTransaction : System.IDisposable
    {
        private bool open;

        public static OMTransaction CreateInstance() => new OMTransaction();

        public void BeginTransaction()
        {
            LugEngine.Store.Begin();
            open = true;
        }

        public void EndTransaction()
        {
            open = false;
            LugEngine.Store.End();
        }

        public void Dispose()
        {
            if (open)
            {
                open = false;
                LugEngine.OpenStore?.Rollback();
            }
        }
    }
}
