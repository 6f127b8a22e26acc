/*
 * Records the start, expected end and actual end of a vocational training as a v1 and v2 REST
 * resource. All three dates are Date?, so any of them can be left unset.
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
    [RestResourceObject("hr", "v1", "vocational-trainings")]
    [RestResourceObject("hr", "v2", "vocational-trainings")]
    [LugFieldInfo(50300, true, false)]
    public sealed class VocationalTraining : ServiceBusObject
    {
        /// <summary>
        /// This type checks no ordering between Start and the two end dates.
        /// </summary>
        [DataMember]
        [LugFieldInfo(14608, false, true)]
        public Date? Start { get; set; }

        [DataMember]
        [LugFieldInfo(14609, false, false)]
        public Date? ExpectedEnd { get; set; }

        [DataMember]
        [LugFieldInfo(14610, false, false)]
        public Date? ActualEnd { get; set; }
    }
}
