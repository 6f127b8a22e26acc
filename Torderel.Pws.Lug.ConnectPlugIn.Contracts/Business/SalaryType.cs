/*
 * Describes a salary type with a Name and a Core string, exposed as a v1 and v2 REST resource.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    /// <summary>
    /// Both members are strings mapped through LugFieldInfo, and either one arrives as null when it
    /// is omitted from the payload.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "salary-types")]
    [RestResourceObject("hr", "v2", "salary-types")]
    [LugFieldInfo(8200, true, false)]
    public sealed class SalaryType : ServiceBusObject
    {
        [DataMember]
        [LugFieldInfo(8201, false, false)]
        public string Name { get; set; }

        [DataMember]
        [LugFieldInfo(8203, false, false)]
        public string Core { get; set; }
    }
}
