/*
 * Stand-in for the payroll engine's CIEL main service: opens pers-agg handles over the objects of
 * the open data path (class, parent object, filter), moves them, creates objects and history
 * entries, reads and writes attributes, history rows and connections, validates, saves and
 * deletes. Every call answers WRAP_CIEL_OK, WRAP_CIEL_EOF (no, or no more, object) or an error
 * code; an error also goes to the calling thread's engine message list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.MOFL;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.Wrap.CIEL
{
    public sealed class CDLCIEL_MainService : IDisposable
    {
        private const int Ok = CIELDefines.WRAP_CIEL_OK;
        private bool disposed;

        public static CDLCIEL_MainService CreateInstance() => new CDLCIEL_MainService();

        public void Dispose() => disposed = true;

        /// <summary>
        /// Binds target to the objects of the class below parent's current object (any depth) that
        /// match the filter, sorted by key, and moves to the first; EOF when there is none.
        /// </summary>
        public int CreateNewPersAgg(ushort classId, CDLCIEL_ResultsetFilter filter, CDLCIEL_HandleAggHandle parent, string attriplex,
            object reserved, CDLCIEL_HandleAggHandle target, int sortKey = CIELDefines.WRAP_CIEL_DEFAULT_SORT_KEY)
        {
            CheckNotDisposed();
            var meta = LugEngine.Model.PersAgg(classId);
            if (meta == null || target == null || sortKey != CIELDefines.WRAP_CIEL_DEFAULT_SORT_KEY)
            {
                return Fail("Class {0} cannot be opened with sort key {1}.", classId, sortKey);
            }
            if (parent != null && parent.Current == null)
            {
                return Fail("The parent of class {0} has no current object.", classId);
            }
            if (attriplex != null && attriplex != meta.SetAttriplex)
            {
                return Fail("'{0}' holds no objects of {1}.", attriplex, meta.Name);
            }
            Func<Instance, bool> test;
            try
            {
                test = FilterParser.Compile(filter?.Text, meta);
            }
            catch (FormatException e)
            {
                return Fail(e.Message);
            }
            target.Bind(meta, parent, test);
            return Select(target);
        }

        public int SelectNext(CDLCIEL_HandleAggHandle handle)
        {
            return IsBound(handle) ? Next(handle) : Fail("The handle is not open.");
        }

        /// <summary>Makes a new, unsaved object of the handle's class below its parent the current one.</summary>
        public int SelectNew(CDLCIEL_HandleAggHandle handle)
        {
            if (!IsBound(handle))
            {
                return Fail("The handle is not open.");
            }
            handle.Current = NewObject(handle, null);
            handle.IsNew = true;
            return Ok;
        }

        public int SelectFilter(CDLCIEL_HandleAggHandle handle, CDLCIEL_ResultsetFilter filter)
        {
            if (!IsBound(handle))
            {
                return Fail("The handle is not open.");
            }
            try
            {
                handle.Filter = FilterParser.Compile(filter?.Text, handle.Meta);
            }
            catch (FormatException e)
            {
                return Fail(e.Message);
            }
            return Select(handle);
        }

        /// <summary>
        /// Narrows the handle to the history entries valid in the month: per key, the entry with
        /// the latest valid-from month up to it. Moves to the entry of the current object's key.
        /// </summary>
        public int SelectHistFilterMulti(CDLCIEL_HandleAggHandle handle, CDLCIEL_UpdateInfo month, object reserved, OMKeyId keyId)
        {
            StimMetaAttribute reference;
            string text;
            var result = Resolve(handle, month, null, out reference, out text);
            if (result != Ok)
            {
                return result;
            }
            if (keyId == null || keyId.ClassId != handle.Meta.ClassId || text == null)
            {
                return Fail("No history key or month of {0} given.", handle.Meta.Name);
            }
            var store = LugEngine.Store;
            var until = (DateTime)reference.Def.Key(text);
            Func<Instance, DateTime> from = i => (DateTime?)reference.Def.Key(i.Get(reference)) ?? DateTime.MinValue;
            var others = handle.Meta.KeyAttributes.Where(k => k.Storage != reference.Storage).ToList();
            Func<Instance, string> chain = i => string.Join("\n", others.Select(k => i.Get(k)));
            var chosen = handle.Rows.Select(store.Get).Where(i => i != null && from(i) <= until)
                .GroupBy(chain).Select(g => g.OrderBy(from).Last().Id).ToList();
            var current = chain(handle.Current);
            handle.Rows = handle.Rows.Where(chosen.Contains).ToList();
            var target = handle.Rows.FirstOrDefault(id => chain(store.Get(id)) == current) ?? handle.Rows.FirstOrDefault();
            handle.Position = handle.Rows.IndexOf(target) - 1;
            if (target == null)
            {
                handle.Current = null;
                return CIELDefines.WRAP_CIEL_EOF;
            }
            return Next(handle);
        }

        /// <summary>Copies the current object into a new, unsaved history entry valid from the given month.</summary>
        public int SelectNewHist(CDLCIEL_HandleAggHandle handle, CDLCIEL_UpdateInfo month, OMCheckIntensity intensity)
        {
            StimMetaAttribute reference;
            string text;
            var result = Resolve(handle, month, intensity, out reference, out text);
            if (result != Ok)
            {
                return result;
            }
            var entry = NewObject(handle, handle.Current);
            entry.Set(reference, text);
            handle.Current = entry;
            handle.IsNew = true;
            return Ok;
        }

        public int GetAttribute(CDLCIEL_HandleAggHandle handle, string path, out string value)
        {
            StimMetaAttribute attribute;
            var result = Read(handle, path, out attribute, out value);
            value = value ?? string.Empty;
            return result;
        }

        public int GetAttribute(CDLCIEL_HandleAggHandle handle, string path, out OMDataType value)
        {
            StimMetaAttribute attribute;
            string text;
            var result = Read(handle, path, out attribute, out text);
            value = result == Ok ? attribute.Def.Create(text) : null;
            return result;
        }

        public int GetAttribute(CDLCIEL_HandleAggHandle handle, CDLCIEL_AttributeInfo attribute, out string value)
        {
            return GetAttribute(handle, attribute?.Attriplex, out value);
        }

        public int SetAttribute(CDLCIEL_HandleAggHandle handle, string path, string value, OMCheckIntensity intensity)
        {
            var result = Require(handle);
            StimMetaAttribute attribute;
            if (result != Ok || path == null || !handle.Meta.Paths.TryGetValue(path, out attribute) || attribute.Def == null || attribute.Storage == "objectId")
            {
                return result != Ok ? result : Fail("'{0}' cannot be set on {1}.", path, handle.Meta.Name);
            }
            string canonical;
            if (!Parse(attribute, value, intensity, out canonical))
            {
                return Invalid(attribute, value, intensity);
            }
            handle.Current.Set(attribute, canonical);
            return Ok;
        }

        /// <summary>Reads a sub-attribute of a history group from the row valid in the month; undefined when no row is.</summary>
        public int GetHistAttribute(CDLCIEL_HandleAggHandle handle, CDLCIEL_AttributeInfo group, Abrechnungsdatum month, CDLCIEL_AttributeInfo attribute, out OMDataType value)
        {
            StimMetaAttribute groupAttribute, sub;
            value = null;
            var result = ResolveHist(handle, group, month, attribute, out groupAttribute, out sub);
            if (result != Ok)
            {
                return result;
            }
            string text = null;
            ValidRow(handle.Current, groupAttribute, month.Value())?.Values.TryGetValue(sub.Storage, out text);
            value = sub.Def.Create(text);
            return Ok;
        }

        public int GetHistAttribute(CDLCIEL_HandleAggHandle handle, CDLCIEL_AttributeInfo group, Abrechnungsdatum month, CDLCIEL_AttributeInfo attribute, out string value)
        {
            OMDataType typed;
            var result = GetHistAttribute(handle, group, month, attribute, out typed);
            value = string.Empty;
            typed?.ConvToOFL(out value);
            return result;
        }

        /// <summary>
        /// Writes a sub-attribute of a history group in the row that starts in the month; when no
        /// row starts there, a copy of the row valid before it is inserted first.
        /// </summary>
        public int SetHistAttribute(CDLCIEL_HandleAggHandle handle, CDLCIEL_AttributeInfo group, Abrechnungsdatum month, CDLCIEL_AttributeInfo attribute, string value, OMCheckIntensity intensity)
        {
            StimMetaAttribute groupAttribute, sub;
            var result = ResolveHist(handle, group, month, attribute, out groupAttribute, out sub);
            string canonical;
            if (result != Ok)
            {
                return result;
            }
            if (!Parse(sub, value, intensity, out canonical))
            {
                return Invalid(sub, value, intensity);
            }
            string from;
            month.ConvToOFL(out from);
            var histories = handle.Current.Hist ?? (handle.Current.Hist = new Dictionary<string, List<HistRow>>());
            List<HistRow> rows;
            if (!histories.TryGetValue(groupAttribute.Storage, out rows))
            {
                histories[groupAttribute.Storage] = rows = new List<HistRow>();
            }
            var row = rows.FirstOrDefault(r => r.From == from);
            if (row == null)
            {
                row = ValidRow(handle.Current, groupAttribute, month.Value())?.Clone() ?? new HistRow();
                row.From = from;
                rows.Add(row);
                rows.Sort((a, b) => MonthOf(a.From).CompareTo(MonthOf(b.From)));
            }
            if (canonical == null)
            {
                row.Values.Remove(sub.Storage);
            }
            else
            {
                row.Values[sub.Storage] = canonical;
            }
            return Ok;
        }

        /// <summary>Stores the sub-attribute values and the owner id of a connection; nothing is stored when one is invalid.</summary>
        public int SetConnection(CDLCIEL_HandleAggHandle handle, CDLCIEL_ConnectionUpdateInfo connection, OMCheckIntensity intensity)
        {
            var result = Require(handle);
            StimMetaAttribute attribute;
            if (result != Ok || connection == null || !handle.Meta.Paths.TryGetValue(connection.Attriplex, out attribute)
                || attribute.AttributeType != StimMetaAttribute.EAttributeType.eConnectionAttribute)
            {
                return result != Ok ? result : Fail("'{0}' is no connection of {1}.", connection?.Attriplex, handle.Meta.Name);
            }
            var values = new Dictionary<string, string>();
            foreach (var update in connection.Updates)
            {
                var sub = attribute.Subs.FirstOrDefault(s => s.Attriplex == update.Attriplex && s.Def != null);
                string canonical = update.Value;
                if (update.Attriplex != "ownerId" && sub == null)
                {
                    return Fail("'{0}' is no part of connection {1}.", update.Attriplex, attribute.Path);
                }
                if (sub != null && !Parse(sub, update.Value, intensity, out canonical))
                {
                    return Invalid(sub, update.Value, intensity);
                }
                values[sub?.Storage ?? "ownerId von " + attribute.Storage] = string.IsNullOrEmpty(canonical) ? null : canonical;
            }
            foreach (var value in values)
            {
                if (value.Value == null)
                {
                    handle.Current.Values.Remove(value.Key);
                }
                else
                {
                    handle.Current.Values[value.Key] = value.Value;
                }
            }
            return Ok;
        }

        /// <summary>Checks that key and mandatory attributes are defined, every value is valid, and no sibling has the same key.</summary>
        public int Validate(OMCheckIntensity intensity, CDLCIEL_HandleAggHandle handle)
        {
            var result = Require(handle);
            if (result != Ok || (intensity != null && !intensity.Checks))
            {
                return result;
            }
            var current = handle.Current;
            var keys = handle.Meta.KeyAttributes;
            var errors = new List<string>();
            foreach (var attribute in handle.Meta.Paths.Values.Where(a => a.Def != null && a.Storage != "objectId").Distinct())
            {
                var value = current.Get(attribute);
                if (value == null && (attribute.Required || keys.Any(k => k.Storage == attribute.Storage)))
                {
                    errors.Add(string.Format(CultureInfo.InvariantCulture, "{0} of {1} is missing.", attribute.Path, handle.Meta.Name));
                }
                else if (!attribute.Def.IsValid(value))
                {
                    errors.Add(string.Format(CultureInfo.InvariantCulture, "'{0}' is no valid value of {1}.", value, attribute.Path));
                }
            }
            if (errors.Count == 0 && keys.Count > 0 && LugEngine.Store.All().Any(i => i.Id != current.Id && i.Class == current.Class && i.Parent == current.Parent
                && keys.All(k => TypeDef.Compare(k.Def.Key(i.Get(k)), k.Def.Key(current.Get(k))) == 0)))
            {
                errors.Add(string.Format(CultureInfo.InvariantCulture, "Another object of {0} has the same key.", handle.Meta.Name));
            }
            errors.ForEach(e => LugEngine.Report(true, e));
            return errors.Count == 0 ? Ok : CIELDefines.WRAP_CIEL_ERROR;
        }

        /// <summary>Writes the current object into the data path (at once, or when the open transaction ends).</summary>
        public int Save(CDLCIEL_HandleAggHandle handle)
        {
            var result = Require(handle);
            if (result != Ok)
            {
                return result;
            }
            var store = LugEngine.Store;
            if ((!handle.IsNew && store.Get(handle.Current.Id) == null) || (handle.Current.Parent != null && store.Get(handle.Current.Parent) == null))
            {
                return Fail("{0} {1} or its parent no longer exists.", handle.Meta.Name, handle.Current.Id);
            }
            store.Put(handle.Current);
            handle.IsNew = false;
            return Ok;
        }

        /// <summary>Deletes the current object with everything below it; SelectNext goes on with the next one.</summary>
        public int Delete(CDLCIEL_HandleAggHandle handle)
        {
            var result = Require(handle);
            if (result == Ok && !handle.IsNew)
            {
                LugEngine.Store.Remove(handle.Current.Id);
            }
            if (result == Ok)
            {
                handle.Current = null;
            }
            return result;
        }

        /// <summary>Gives the current accounting month of the client the handle stands on.</summary>
        public int ErmittleAktAbrDatum(CDLCIEL_HandleAggHandle handle, Abrechnungsdatum month)
        {
            var result = Require(handle);
            if (result != Ok || month == null || handle.Current.Class != (int)ClassID.MANDANT)
            {
                return result != Ok ? result : Fail("The handle stands on no client.");
            }
            month.Text = handle.Current.Get(LugEngine.Model.PersAgg((int)ClassID.MANDANT).Paths["Akt_Abrechnungsmonat"]);
            return Ok;
        }

        /// <summary>Makes a new, unsaved employee below the handle's client the current object.</summary>
        public int NewMitarbeiter(CDLCIEL_HandleAggHandle handle, CDLCIEL_Data4NewMA data)
        {
            if (!IsBound(handle) || handle.Meta.ClassId != (int)ClassID.MITARBEITER || handle.ParentId == null || data == null)
            {
                return Fail("A new employee needs a handle of class {0} below a client.", (int)ClassID.MITARBEITER);
            }
            var names = new[] { "Mitarbeiternummer", "Familienname von Name von MA_Allgemeine_Daten", "Vorname von Name von MA_Allgemeine_Daten", "Eintritt", "Erster_abzur_Monat" };
            var employee = NewObject(handle, null);
            for (var n = 0; n < names.Length; n++)
            {
                var attribute = handle.Meta.Paths[names[n]];
                string canonical;
                if (!attribute.Def.TryParse(data.Values[n], out canonical) || !attribute.Def.IsValid(canonical) || (canonical == null && n != 2))
                {
                    return Fail("'{0}' is no valid value of {1}.", data.Values[n], names[n]);
                }
                employee.Set(attribute, canonical);
            }
            var number = handle.Meta.Paths[names[0]];
            if (LugEngine.Store.All().Any(i => i.Class == employee.Class && i.Parent == employee.Parent && i.Get(number) == employee.Get(number)))
            {
                return Fail("Personnel number {0} exists already.", employee.Get(number));
            }
            handle.Current = employee;
            handle.IsNew = true;
            return Ok;
        }

        private static DateTime MonthOf(string text) => DateTime.ParseExact(text, "MM/yyyy", CultureInfo.InvariantCulture);

        private static HistRow ValidRow(Instance instance, StimMetaAttribute group, DateTime month)
        {
            List<HistRow> rows = null;
            instance.Hist?.TryGetValue(group.Storage, out rows);
            return rows?.Where(r => MonthOf(r.From) <= month).OrderBy(r => MonthOf(r.From)).LastOrDefault();
        }

        private static bool Parse(StimMetaAttribute attribute, string text, OMCheckIntensity intensity, out string canonical)
        {
            return attribute.Def.TryParse(text, out canonical) && (intensity != null && !intensity.Checks || attribute.Def.IsValid(canonical));
        }

        private static int Invalid(StimMetaAttribute attribute, string text, OMCheckIntensity intensity)
        {
            if (intensity == null || !intensity.Silent)
            {
                LugEngine.Report(true, string.Format(CultureInfo.InvariantCulture, "'{0}' is no valid value of {1}.", text, attribute.Path));
            }
            return CIELDefines.WRAP_CIEL_ERROR;
        }

        private static int Fail(string format, params object[] args)
        {
            LugEngine.Report(true, string.Format(CultureInfo.InvariantCulture, format, args));
            return CIELDefines.WRAP_CIEL_ERROR;
        }

        private static int Select(CDLCIEL_HandleAggHandle handle)
        {
            var store = LugEngine.Store;
            var keys = handle.Meta.KeyAttributes;
            var objectId = TypeDef.Of(Kind.ObjectId);
            var order = Comparer<Instance>.Create((a, b) =>
                keys.Select(k => TypeDef.Compare(k.Def.Key(a.Get(k)), k.Def.Key(b.Get(k)))).FirstOrDefault(c => c != 0)
                is int byKey && byKey != 0 ? byKey : TypeDef.Compare(objectId.Key(a.Id), objectId.Key(b.Id)));
            handle.Rows = store.All()
                .Where(i => i.Class == handle.Meta.StoreClass && (handle.ParentId == null || store.IsBelow(i, handle.ParentId)) && handle.Filter(i))
                .OrderBy(i => i, order).Select(i => i.Id).ToList();
            handle.Position = -1;
            return Next(handle);
        }

        private static int Next(CDLCIEL_HandleAggHandle handle)
        {
            handle.Current = null;
            handle.IsNew = false;
            while (++handle.Position < handle.Rows.Count)
            {
                var instance = LugEngine.Store.Get(handle.Rows[handle.Position]);
                if (instance != null)
                {
                    handle.Current = instance.Clone();
                    return Ok;
                }
            }
            return CIELDefines.WRAP_CIEL_EOF;
        }

        /// <summary>A new object with a new object id in the client's range; without a model, defaults and next numbers are set.</summary>
        private static Instance NewObject(CDLCIEL_HandleAggHandle handle, Instance model)
        {
            var store = LugEngine.Store;
            var result = model?.Clone() ?? new Instance { Class = handle.Meta.StoreClass, Parent = handle.ParentId };
            result.Id = store.NewId(handle.ClientNumber);
            result.Source = null;
            foreach (var attribute in model != null ? Enumerable.Empty<StimMetaAttribute>() : handle.Meta.Paths.Values.Where(a => a.Def != null).Distinct())
            {
                var next = attribute.Auto
                    ? (store.All().Where(i => i.Class == result.Class).Select(i => i.Get(attribute)).Where(v => v != null)
                        .Select(v => long.Parse(v, CultureInfo.InvariantCulture)).DefaultIfEmpty(0).Max() + 1).ToString(CultureInfo.InvariantCulture)
                    : attribute.Default;
                if (next != null)
                {
                    result.Set(attribute, next);
                }
            }
            return result;
        }

        private bool IsBound(CDLCIEL_HandleAggHandle handle)
        {
            CheckNotDisposed();
            return handle?.Meta != null;
        }

        private int Require(CDLCIEL_HandleAggHandle handle)
        {
            if (!IsBound(handle))
            {
                return Fail("The handle is not open.");
            }
            return handle.Current == null ? Fail("The handle of {0} has no current object.", handle.Meta.Name) : Ok;
        }

        private int Read(CDLCIEL_HandleAggHandle handle, string path, out StimMetaAttribute attribute, out string text)
        {
            attribute = null;
            text = null;
            var result = Require(handle);
            if (result != Ok || path == null || !handle.Meta.Paths.TryGetValue(path, out attribute) || attribute.Def == null)
            {
                return result != Ok ? result : Fail("'{0}' is no attribute of {1}.", path, handle.Meta.Name);
            }
            text = handle.Current.Get(attribute);
            return Ok;
        }

        /// <summary>Resolves an update info to an attribute of the handle's class and its value, parsed and checked.</summary>
        private int Resolve(CDLCIEL_HandleAggHandle handle, CDLCIEL_UpdateInfo info, OMCheckIntensity intensity, out StimMetaAttribute attribute, out string canonical)
        {
            canonical = null;
            attribute = null;
            var result = Require(handle);
            if (result != Ok || info == null || !handle.Meta.Paths.TryGetValue(info.Attriplex ?? string.Empty, out attribute) || attribute.Def == null)
            {
                return result != Ok ? result : Fail("'{0}' is no attribute of {1}.", info?.Attriplex, handle.Meta.Name);
            }
            return Parse(attribute, info.Value, intensity, out canonical) ? Ok : Invalid(attribute, info.Value, intensity);
        }

        private int ResolveHist(CDLCIEL_HandleAggHandle handle, CDLCIEL_AttributeInfo group, Abrechnungsdatum month, CDLCIEL_AttributeInfo attribute,
            out StimMetaAttribute groupAttribute, out StimMetaAttribute sub)
        {
            groupAttribute = sub = null;
            var result = Require(handle);
            if (result != Ok)
            {
                return result;
            }
            if (group == null || !handle.Meta.Paths.TryGetValue(group.Attriplex, out groupAttribute) || groupAttribute.AttributeType != StimMetaAttribute.EAttributeType.HIST_GRP_TYP
                || attribute == null || !groupAttribute.RowPaths.TryGetValue(attribute.Attriplex, out sub) || sub.Def == null || month == null || !month.IsDefined())
            {
                return Fail("'{0}' of history group '{1}' of {2} cannot be read for the month.", attribute?.Attriplex, group?.Attriplex, handle.Meta.Name);
            }
            return Ok;
        }

        private void CheckNotDisposed()
        {
            if (disposed)
            {
                throw new ObjectDisposedException(nameof(CDLCIEL_MainService));
            }
        }
    }
}
