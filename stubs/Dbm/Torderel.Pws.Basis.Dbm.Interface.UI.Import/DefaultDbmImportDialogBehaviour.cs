/*
 * Stand-in for the data-migration framework's import dialog behaviour: by default the dialog lists
 * the productivities of the component it imports for, under the title "Daten einspielen".
 */
using System;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.WorkItemModel;

namespace Torderel.Pws.Basis.Dbm.Interface.UI.Import
{
    public class DefaultDbmImportDialogBehaviour
    {
        public DefaultDbmImportDialogBehaviour(WorkItem workItem)
        {
        }

        public virtual Func<Productivity, bool> GetProductivityPredicate(string componentId)
        {
            return p => p != null && string.Equals(p.CompId, componentId, StringComparison.OrdinalIgnoreCase);
        }

        public virtual string GetDialogTitle()
        {
            return "Daten einspielen";
        }
    }
}
