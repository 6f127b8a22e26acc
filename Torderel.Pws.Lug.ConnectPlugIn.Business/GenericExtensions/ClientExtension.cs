/*
 * Maps clients between the request and the internal numbering. OnCompleteContextGraph replaces the
 * Client context element with one keyed by the client number whenever the repository client has an
 * Id. OnDataTransferObjectCreated swaps each client's Id for the Id from the central client list.
 */
using System;
using System.Linq;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Framework.ServiceBus;
using Torderel.Connect.Contracts;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	sealed class ClientExtension : BusinessObjectExtensionBase
	{
		public override Type BusinessObjectType => typeof(Client);

		public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
		{
			var client = repository.GetSingularContent<Client>();
			if (!string.IsNullOrEmpty(client.Id))
			{
				requestContext.ContextGraph.ReplaceElementByType(typeof(Client), new ContextGraphElement(typeof(Client), client.Number.ToString()));
			}
		}

		public override void OnDataTransferObjectCreated(RequestContext requestContext, ServiceBusObject dataTransferObject)
		{
			// Objects that are not Client are neither added nor reported, so they never reach the
			// result list.
			var client = dataTransferObject as Client;
			if (client == null)
			{
				return;
			}

			// The first central entry with the same client number wins. A client with no entry is
			// reported through HandleMessage and left out of the results.
			var centralClientElement = requestContext.CentralClientList.FirstOrDefault(c => c.ClientNumber == client.Number);
			if (centralClientElement == null)
			{
				requestContext.HandleMessage(Contracts.GeneralConstants.Messages.NoCentralGuidForClient(client.Number));
				return;
			}

			client.Id = centralClientElement.Id;
			requestContext.ResultList.Add(dataTransferObject);
		}
	}
}
