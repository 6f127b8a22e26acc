/*
 * Filters which productivities the import dialog lists. The default behaviour narrows the base
 * filter to entries that have both a consultant number and a client number. The chancery variant
 * lists only entries without a client number.
 */
#region Usings

using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Pws.Basis.Dbm.Interface.UI.Import;
using Torderel.Framework.WorkItemModel;
using System;
using System.Globalization;

#endregion
namespace Torderel.Pws.Lug.Bazi.Dmt
{
    internal class ImportDialogBehaviour : DefaultDbmImportDialogBehaviour
    {
        public ImportDialogBehaviour(WorkItem workItem)
            : base(workItem)
        {
        }

        public override Func<Productivity, bool> GetProductivityPredicate(string componentId)
        {
            var basePredicate = base.GetProductivityPredicate(componentId);
            // The check short-circuits, so the base predicate is asked only when both numbers are
            // non-zero.
            return s => s.ConsultantNumber != 0 && s.ClientNumber != 0 && basePredicate(s);
        }
    }

    internal class ImportDialogChanceryBehaviour : ImportDialogBehaviour
    {
        public ImportDialogChanceryBehaviour(WorkItem workItem)
            : base(workItem)
        {
        }

        public override string GetDialogTitle()
        {
            return string.Format(CultureInfo.CurrentCulture, "Kanzlei einspielen");
        }

        /// <summary>
        /// Replaces the inherited filter rather than extending it, so entries with consultant
        /// number 0 are listed too.
        /// </summary>
        public override Func<Productivity, bool> GetProductivityPredicate(string componentId)
        {
            return s => s != null && s.ClientNumber == 0;
        }
    }
}
