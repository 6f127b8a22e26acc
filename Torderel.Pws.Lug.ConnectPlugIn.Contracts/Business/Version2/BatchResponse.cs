/*
 * Returns the v2 outcome of a batch, splitting items into Succeeded and Failed arrays whose
 * entries each carry an Index. Either array deserializes as null when omitted, so readers should
 * check it before iterating.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2
{
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v2", "batch-response")]
    [ApiVersion(2)]
    public sealed class BatchResponse : ServiceBusObject
    {
        [DataMember]
        public SuccessfulResource[] Succeeded { get; set; }

        [DataMember]
        public FailedResource[] Failed { get; set; }
    }
}
