/*
 * Marks a resource that the payroll engine keeps in history: ReferenceDateFieldId is the field
 * that holds the date of each history entry, HistPersAggSortIndex the index of the history key.
 */
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes
{
    [CLSCompliant(false)]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LugHistPersAggAttribute : Attribute
    {
        public LugHistPersAggAttribute(int referenceDateFieldId, int histPersAggSortIndex)
        {
            ReferenceDateFieldId = referenceDateFieldId;
            HistPersAggSortIndex = histPersAggSortIndex;
        }

        public int ReferenceDateFieldId { get; }

        public int HistPersAggSortIndex { get; }
    }
}
