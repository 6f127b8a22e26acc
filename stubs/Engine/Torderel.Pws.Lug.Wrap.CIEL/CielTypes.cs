/*
 * Stand-in for the payroll engine's CIEL interface: result codes, class ids, pers-agg handles,
 * result-set filters, update infos for attributes and connections, attribute infos, the data of
 * a new employee, and the fixed-payment view of a handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Pws.Lug.Wrap.MOFL;

namespace Torderel.Pws.Lug.Wrap.CIEL
{
    public static class CIELDefines
    {
        public const int WRAP_CIEL_OK = 0;
        public const int WRAP_CIEL_OK_NOTE = 1;
        public const int WRAP_CIEL_EOF = 100;
        public const int WRAP_CIEL_DEFAULT_SORT_KEY = 0;
        internal const int WRAP_CIEL_ERROR = -1;
    }

    public enum ClassID
    {
        MITARBEITER = 550,
        MA_AUSWAHLVIEW = 551,
        FESTBEABZUG = 560,
        MANDANT = 714
    }

    /// <summary>
    /// A cursor over the objects of one pers-agg class below a parent object that match a filter,
    /// sorted by key. Current is the object's working copy; it reaches the data path on Save.
    /// </summary>
    public sealed class CDLCIEL_HandleAggHandle
    {
        private CDLCIEL_HandleAggHandle()
        {
        }

        internal StimMetaPersagg Meta { get; private set; }

        internal string ParentId { get; private set; }

        /// <summary>The number of the client whose object ids new objects get.</summary>
        internal string ClientNumber { get; private set; }

        internal Func<Instance, bool> Filter { get; set; }

        internal List<string> Rows { get; set; } = new List<string>();

        internal int Position { get; set; }

        internal Instance Current { get; set; }

        internal bool IsNew { get; set; }

        public static CDLCIEL_HandleAggHandle CreateInstance() => new CDLCIEL_HandleAggHandle();

        internal void Bind(StimMetaPersagg meta, CDLCIEL_HandleAggHandle parent, Func<Instance, bool> filter)
        {
            Meta = meta;
            Filter = filter;
            ParentId = parent?.Current.Id;
            string number = null;
            if (parent != null && parent.Current.Class == (int)ClassID.MANDANT)
            {
                parent.Current.Values.TryGetValue("MDT_Nr", out number);
            }
            ClientNumber = number ?? parent?.ClientNumber ?? "0";
            WrapperLifetimeManager.Register(this);
        }

        internal void Release()
        {
            Meta = null;
            Rows = new List<string>();
            Current = null;
        }
    }

    public class CDLCIEL_ResultsetFilter : IDisposable
    {
        internal CDLCIEL_ResultsetFilter(string text)
        {
            Text = text;
        }

        internal string Text { get; }

        /// <summary>Joins two filters as "(first) und (second)"; a missing one is left out.</summary>
        public static string GetFilterString(object reserved, CDLCIEL_ResultsetFilter first, CDLCIEL_ResultsetFilter second)
        {
            var parts = new[] { first?.Text, second?.Text }.Where(t => !string.IsNullOrWhiteSpace(t)).ToList();
            return parts.Count == 2 ? "(" + parts[0] + ") und (" + parts[1] + ")" : parts.FirstOrDefault() ?? string.Empty;
        }

        public void Dispose()
        {
        }
    }

    public sealed class CDLCIEL_StrResultsetFilter : CDLCIEL_ResultsetFilter
    {
        private CDLCIEL_StrResultsetFilter(string text)
            : base(text)
        {
        }

        public static CDLCIEL_StrResultsetFilter CreateInstance(string text) => new CDLCIEL_StrResultsetFilter(text);
    }

    public sealed class CDLCIEL_UpdateInfo : IDisposable
    {
        private CDLCIEL_UpdateInfo(string attriplex, string value)
        {
            Attriplex = attriplex;
            Value = value;
        }

        internal string Attriplex { get; }

        internal string Value { get; }

        public static CDLCIEL_UpdateInfo CreateInstance(string attriplex, string value) => new CDLCIEL_UpdateInfo(attriplex, value);

        public void Dispose()
        {
        }
    }

    /// <summary>The values to write into one connection: sub-attribute values and the owner id.</summary>
    public sealed class CDLCIEL_ConnectionUpdateInfo
    {
        private CDLCIEL_ConnectionUpdateInfo(string attriplex)
        {
            Attriplex = attriplex;
        }

        public enum ESelectionType
        {
            CIL_WRAP_CONNECT_SELECT_ALL,
            CIL_WRAP_CONNECT_SELECT_CONTEXT,
            CIL_WRAP_CONNECT_SELECT_SINGLE
        }

        internal string Attriplex { get; }

        internal List<CDLCIEL_UpdateInfo> Updates { get; } = new List<CDLCIEL_UpdateInfo>();

        public static CDLCIEL_ConnectionUpdateInfo CreateInstance(string attriplex, ESelectionType selection, bool change) => new CDLCIEL_ConnectionUpdateInfo(attriplex);

        public void AddUpdateInfo(CDLCIEL_UpdateInfo updateInfo) => Updates.Add(updateInfo);
    }

    public sealed class CDLCIEL_AttributeInfo
    {
        private CDLCIEL_AttributeInfo(string attriplex)
        {
            Attriplex = attriplex;
        }

        internal string Attriplex { get; }

        public static CDLCIEL_AttributeInfo CreateInstance(string attriplex) => new CDLCIEL_AttributeInfo(attriplex);
    }

    public sealed class CDLCIEL_Data4NewMA
    {
        private CDLCIEL_Data4NewMA(string[] values)
        {
            Values = values;
        }

        /// <summary>Personnel number, surname, first name, start date (dd.MM.yyyy), first accounting month (MM/yyyy).</summary>
        internal string[] Values { get; }

        public static CDLCIEL_Data4NewMA CreateInstance(string personnelNumber, string surname, string firstName, string startDate, string firstMonth)
        {
            return new CDLCIEL_Data4NewMA(new[] { personnelNumber, surname, firstName, startDate, firstMonth });
        }
    }

    /// <summary>A view of a fixed-payment handle; disposing it leaves the handle as it is.</summary>
    public sealed class CIEL_HandleAggHandle_Festbe_abzug : IDisposable
    {
        private readonly CDLCIEL_HandleAggHandle handle;

        private CIEL_HandleAggHandle_Festbe_abzug(CDLCIEL_HandleAggHandle handle)
        {
            this.handle = handle;
        }

        public static CIEL_HandleAggHandle_Festbe_abzug ReinterpretCast(CDLCIEL_HandleAggHandle handle)
        {
            if (handle?.Meta == null || handle.Meta.ClassId != (int)ClassID.FESTBEABZUG)
            {
                throw new NativeLugException("Wrong class", "The handle is no fixed-payment handle.", nameof(ReinterpretCast), nameof(CIEL_HandleAggHandle_Festbe_abzug));
            }
            return new CIEL_HandleAggHandle_Festbe_abzug(handle);
        }

        /// <summary>Gives a new object the next free history number among the objects of its parent.</summary>
        public void CreateHistId()
        {
            if (handle.Current == null || !handle.IsNew)
            {
                throw new NativeLugException("No new object", "CreateHistId needs a new object.", nameof(CreateHistId), nameof(CIEL_HandleAggHandle_Festbe_abzug));
            }
            var key = handle.Meta.KeyAttributes.First(a => a.FieldId != handle.Meta.RefFieldId);
            var siblings = LugEngine.Store.All().Where(i => i.Class == handle.Meta.StoreClass && i.Parent == handle.ParentId);
            var next = siblings.Select(i => i.Get(key)).Where(v => v != null).Select(int.Parse).DefaultIfEmpty(0).Max() + 1;
            handle.Current.Set(key, next.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public void Dispose()
        {
        }
    }
}
