using System;
using System.Security.Permissions;
using Torderel.Connect.Contracts.ServiceBus;
using Torderel.Framework.RemoteServiceModel;
using Torderel.Framework.ServiceBus.Crosscut;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// Basic Implementation of a remote ICrosscutService
    /// </summary>
    [RemoteService(typeof(ICrosscutService), "TorderelPwsLugRemote")]
    [CLSCompliant(false)]
    public class RemoteCrosscutService : RemoteCrosscutServiceBase
    {
    }
}
