/*
 * Names a pers-agg below the resource's own that holds some of its fields, kept in history by
 * ReferenceDateFieldId under the history key HistPersAggIndex.
 */
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes
{
    [CLSCompliant(false)]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class LugSubPersAggAttribute : Attribute
    {
        public LugSubPersAggAttribute(string name, int fieldId, int referenceDateFieldId, int histPersAggIndex)
        {
            Name = name;
            FieldId = fieldId;
            ReferenceDateFieldId = referenceDateFieldId;
            HistPersAggIndex = histPersAggIndex;
        }

        public string Name { get; }

        public int FieldId { get; }

        public int ReferenceDateFieldId { get; }

        public int HistPersAggIndex { get; }
    }
}
