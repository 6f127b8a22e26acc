/*
 * Third step of every operation: turns the productivities that the workplace resolved into the
 * DataPathList that the business subjects read (each data path with its central clients, and the
 * API version of the operation's [ApiVersion]), and gives the route's client its number.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
    using Torderel.Framework.ServiceBus;
    using Torderel.Framework.ServiceBus.Contracts;
    using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

    /// <summary>
    /// Needs the Productivity objects, the TorderelConnectOperation and the Client in the
    /// repository; it adds one DataPathList and changes the Client in place.
    /// </summary>
    [BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.ReadProductivities"), CLSCompliant(false)]
    public sealed class ReadProductivities : TorderelConnectBusinessSubject
    {
        public override void Execute()
        {
            IEnumerable<BusinessObject> found = null;
            Repository.TryGetContent(typeof(Productivity), ref found);
            // The productivities are grouped, counted and searched below, so they are turned into
            // a list once.
            var productivities = found.Cast<Productivity>().ToList();
            var operation = Repository.GetSingularContent<TorderelConnectOperation>();
            // Grouping keys on the exact data path string. For example, productivities on paths A,
            // A and B give two DataPaths: A with two clients and B with one. IsSingleClientRequest
            // is false because the count is three, and an operation type without [ApiVersion]
            // yields version 1.
            Repository.Store(new DataPathList
            {
                DataPaths = productivities.GroupBy(productivity => productivity.DataPath).Select(path => new DataPath
                {
                    Path = path.Key,
                    Clients = path.Select(productivity => new CentralClient { Id = productivity.Id, ClientNumber = productivity.ClientNumber, ConsultantNumber = productivity.ConsultantNumber }).ToArray(),
                }).ToArray(),
                IsSingleClientRequest = productivities.Count == 1,
                ApiVersion = operation.GetType().GetCustomAttribute<ApiVersionAttribute>()?.Version ?? 1,
            });

            var client = Repository.GetSingularContent<Client>();
            // The match ignores case because the productivity id comes from Guid.ToString, which
            // is lowercase, while the route's client id may be written in capitals; if no
            // productivity matches, First throws InvalidOperationException.
            var clientProductivity = productivities.First(productivity => string.Equals(productivity.Id, client.Id, StringComparison.OrdinalIgnoreCase));
            client.Number = clientProductivity.ClientNumber;
            client.ConsultantNumber = clientProductivity.ConsultantNumber;
        }

        public override void Rollback()
        {
        }
    }
}
