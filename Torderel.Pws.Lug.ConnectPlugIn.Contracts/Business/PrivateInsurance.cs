/*
 * Holds an employee's private health and nursing insurance flags and monthly premiums as a v1 and
 * v2 REST resource, with LugFieldInfo on the class and on each member.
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
    /// The first argument of LugHistPersAgg here repeats the class's LugFieldInfo value.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "private-insurance")]
    [RestResourceObject("hr", "v2", "private-insurance")]
    [LugFieldInfo(12423, true, false)]
    [LugHistPersAgg(12423, 1)]
    public sealed class PrivateInsurance : ServiceBusObject
    {
        /// <summary>
        /// The two flags are plain bool, so a missing value deserializes as false and cannot be
        /// told apart from an explicit false; the premiums are double? and stay null when absent.
        /// </summary>
        [DataMember]
        [LugFieldInfo(12424, false, true)]
        public bool IsPrivateHealthInsured { get; set; }

        [DataMember]
        [LugFieldInfo(12432, false, true)]
        public bool IsPrivateNursingInsured { get; set; }

        [DataMember]
        [LugFieldInfo(5954, false, false)]
        public double? MonthlyPremiumForPrivateHealthInsurance { get; set; }

        [DataMember]
        [LugFieldInfo(14955, false, false)]
        public double? MonthlyContributionToBasicHealthInsurance { get; set; }

        [DataMember]
        [LugFieldInfo(5961, false, false)]
        public double? MonthlyPremiumForPrivateNursingInsurance { get; set; }
    }
}
