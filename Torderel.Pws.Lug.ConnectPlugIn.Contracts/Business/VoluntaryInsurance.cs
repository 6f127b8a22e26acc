/*
 * Holds the maximal premiums for voluntary health and nursing insurance as a v1 and v2 REST
 * resource. LugFieldInfo is on the class and its members, and LugHistPersAgg repeats the class
 * value.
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
    [RestResourceObject("hr", "v1", "voluntary-insurance")]
    [RestResourceObject("hr", "v2", "voluntary-insurance")]
    [LugFieldInfo(12569, true, false)]
    [LugHistPersAgg(12569, 1)]
    public sealed class VoluntaryInsurance : ServiceBusObject
    {
        /// <summary>
        /// Both premiums are strings, not numbers, so no numeric format or range is checked when
        /// they are deserialized.
        /// </summary>
        [DataMember]
        [LugFieldInfo(17664, false, true)]
        public string MaximalPremiumForVoluntaryHealthInsurance { get; set; }

        [DataMember]
        [LugFieldInfo(9580, false, true)]
        public string MaximalPremiumForVoluntaryNursingInsurance { get; set; }
    }
}
