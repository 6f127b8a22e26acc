/*
 * Exposes the payroll import as a package-based data service. It takes its component id and
 * program number from Facade and creates the ImportBusinessProvider that does the actual import
 * inside the work item. It accepts only productivities whose component id and program number
 * Facade approves.
 */
using System;
using System.Data.SqlClient;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.BusinessProvider;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;
using Torderel.Framework.Diagnostics;
using Torderel.Pws.Lug.Bazi.Config;
using Torderel.Pws.Lug.Bazi.Data;
using Torderel.Pws.Lug.Bazi.Framework.Collections;

namespace Torderel.Pws.Lug.Bazi.Dmt
{
    /// <summary>
    /// Servicefähige Klasse zur Datenübernahme aus festgeschriebenen Shuttle-Dateien.
    /// </summary>
    [System.CLSCompliant(false)]
    public class ImportDataService : PackageBasedImportDataSvc
    {
        protected override string ComponentId => Facade.GetComponentId();
        protected override string ProgramNr => Facade.GetProgramNumber();

        protected override string Topic => "Torderel.Pws.LugW32.Dbm";

        protected override IPackageBasedImportBusinessProvider CreateBusinessProvider()
        {
            // AddNew creates the provider within the work item's items, so it is built with the
            // work item's state.
            return WorkItem.Items.AddNew<ImportBusinessProvider>();
        }

        /// <summary>
        /// A null productivity is never compatible; otherwise the pair of CompId and ProgramNumber
        /// decides.
        /// </summary>
        protected override bool IsCompatible(Productivity productivity)
        {
            if (productivity == null)
            {
                return false;
            }

            string compId = productivity.CompId;
            string prgNr = productivity.ProgramNumber;

            // Zulässige Kombinationen aus compId und prgNumber
            return Facade.IsCompatibleWith(compId, prgNr);
        }
    }
}
