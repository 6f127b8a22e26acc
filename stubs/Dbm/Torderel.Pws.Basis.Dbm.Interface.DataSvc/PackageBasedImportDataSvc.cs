/*
 * Stand-in for the data-migration framework's package-based import service. Import reads a shuttle
 * package and, for each productivity that the service finds compatible, drives one business
 * provider: SetLock, Import, then Commit (or Rollback and rethrow on failure), and RemoveLock. The
 * provider is disposed at the end. It returns the number of productivities committed.
 */
using System;
using System.Globalization;
using Torderel.Framework.Diagnostics;
using Torderel.Framework.ObjectBuilder;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Framework.WorkItemModel;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.BusinessProvider;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;

namespace Torderel.Pws.Basis.Dbm.Interface.DataSvc
{
    public abstract class PackageBasedImportDataSvc
    {
        [Dependency]
        public WorkItem WorkItem { get; set; }

        protected abstract string ComponentId { get; }

        protected abstract string ProgramNr { get; }

        protected abstract string Topic { get; }

        public int Import(string shuttleFolder)
        {
            var imported = 0;
            using (var provider = CreateBusinessProvider())
            {
                foreach (var content in ShuttleFile.Read(shuttleFolder))
                {
                    if (!IsCompatible(content.Productivity))
                    {
                        Tracer.Information(Topic, string.Format(CultureInfo.InvariantCulture, "{0} {1}: skipping productivity {2}, not compatible.", ComponentId, ProgramNr, content.Productivity));
                        continue;
                    }

                    Guid lockingGuid;
                    if (!provider.SetLock(content.Productivity, out lockingGuid))
                    {
                        throw new InvalidOperationException("The productivity " + content.Productivity + " is locked.");
                    }

                    try
                    {
                        provider.Import(content);
                        provider.Commit(content.Productivity);
                        imported++;
                    }
                    catch
                    {
                        provider.Rollback(content.Productivity);
                        throw;
                    }
                    finally
                    {
                        provider.RemoveLock(lockingGuid);
                    }
                }
            }

            return imported;
        }

        protected abstract IPackageBasedImportBusinessProvider CreateBusinessProvider();

        protected abstract bool IsCompatible(Productivity productivity);
    }
}
