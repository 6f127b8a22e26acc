/*
 * Stand-in for the payroll engine's object model: the base of every wrapped object and of every
 * value of a data-type class. A value keeps its canonical OFL text (null when undefined), so
 * whatever is set from OFL text is rendered back the same way on every output device.
 */
using System;
using Torderel.Pws.Lug.Wrap.TL;

namespace Torderel.Pws.Lug.Wrap.OM
{
    public class OMObject : IDisposable
    {
        /// <summary>Whether disposing the wrapper frees the engine object; a managed object needs no freeing.</summary>
        public void ManageWrappeeLifetime(bool manage)
        {
        }

        public void Dispose()
        {
        }
    }

    public class OMDataType : OMObject
    {
        internal OMDataType(TypeDef def)
        {
            Def = def;
        }

        internal TypeDef Def { get; }

        internal string Text { get; set; }

        public static OMDataType Upcast(OMObject omObject)
        {
            return (OMDataType)omObject;
        }

        public bool IsDefined()
        {
            return Text != null;
        }

        public void SetUndefined()
        {
            Text = null;
        }

        /// <summary>Empty text sets the value undefined; false when the text does not parse, or fails the check.</summary>
        public bool SetFromOFL(string text, bool check, TLOutputFormat format)
        {
            string canonical;
            if (!Def.TryParse(text, out canonical) || (check && !Def.IsValid(canonical)))
            {
                return false;
            }
            Text = canonical;
            return true;
        }

        public void ConvToOFL(out string text)
        {
            text = Text ?? string.Empty;
        }

        public void ConvToOFL(out string text, TLOutputFormat.EDevice device)
        {
            text = Text ?? string.Empty;
        }

        internal bool Check(string canonical)
        {
            return Def.IsValid(canonical);
        }
    }

    /// <summary>Creates objects of a class of the object model by its class id.</summary>
    public static class OMMeta
    {
        public static OMObject CreateInstance(ushort classId)
        {
            TypeDef def;
            if (!LugEngine.Model.Types.TryGetValue(classId, out def))
            {
                throw new NativeLugException("Unknown class", "Class " + classId + " is no data-type class.", nameof(CreateInstance), nameof(OMMeta));
            }
            return def.Create(null);
        }
    }
}
