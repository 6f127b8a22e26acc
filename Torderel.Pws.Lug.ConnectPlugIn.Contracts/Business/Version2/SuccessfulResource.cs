/*
 * Reports one successful batch item for v2: Index identifies the item and Items lists
 * ProcessMessage entries for it. Items may be null or empty, and a missing Index reads as 0.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Connect.Contracts.Message;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2
{
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v2", "successful-resource")]
    [ApiVersion(2)]
    public sealed class SuccessfulResource : ServiceBusObject
    {
        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public ProcessMessage[] Items { get; set; }
    }
}
