/*
 * Stand-in for the data-migration framework's business provider of a package-based import: the
 * calls with which the import service drives it for each productivity.
 */
using System;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Pws.Basis.Dbm.Interface.DataSvc.ShuttleFileContent;

namespace Torderel.Pws.Basis.Dbm.Interface.DataSvc.BusinessProvider
{
    public interface IPackageBasedImportBusinessProvider : IDisposable
    {
        bool SetLock(Productivity productivity, out Guid lockingGuid);

        bool RemoveLock(Guid lockingGuid);

        void Import(ProductivityContent productivityContent);

        void Commit(Productivity productivity);

        void Rollback(Productivity productivity);
    }
}
