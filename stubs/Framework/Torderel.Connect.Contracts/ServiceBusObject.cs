/*
 * Stand-in for the Connect service bus: the base of the REST resources.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Framework.ServiceBus;

namespace Torderel.Connect.Contracts
{
    [Serializable]
    [DataContract]
    public class ServiceBusObject : BusinessObject
    {
    }
}
