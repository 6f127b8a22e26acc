/*
 * Reports one failed batch item for v2: Index identifies the item and Reason holds its messages in
 * a MessageContainer. Index is a non-nullable int, so a missing value reads as 0.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Message;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2
{
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v2", "failed-resource")]
    [ApiVersion(2)]
    public sealed class FailedResource : ServiceBusObject
    {
        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public MessageContainer Reason { get; set; }
    }
}
