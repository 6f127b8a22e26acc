/*
 * Exposes one named reason for absence as a v1 and v2 REST resource. The class and its single Name
 * member carry LugFieldInfo for field mapping, and Name is null if it is not sent.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "reasons-for-absence")]
    [RestResourceObject("hr", "v2", "reasons-for-absence")]
    [LugFieldInfo(5521, true, false)]
    public sealed class ReasonForAbsence : ServiceBusObject
    {
        [DataMember]
        [LugFieldInfo(5524, false, false)]
        public string Name { get; set; }
    }
}
