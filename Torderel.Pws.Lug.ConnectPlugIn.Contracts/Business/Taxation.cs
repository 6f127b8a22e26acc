/*
 * Holds an employee's tax identification number, employment type, requested annual allowance and
 * two-percent flat-rate flag as a v1 and v2 REST resource mapped through LugFieldInfo.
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
    [RestResourceObject("hr", "v1", "taxation")]
    [RestResourceObject("hr", "v2", "taxation")]
    [LugFieldInfo(6993, true, false)]
    public sealed class Taxation : ServiceBusObject
    {
        /// <summary>
        /// TaxIdentificationNumber is a string, so its digits, including any leading zero, pass
        /// through unchanged.
        /// </summary>
        [DataMember]
        [LugFieldInfo(12808, false, false)]
        public string TaxIdentificationNumber { get; set; }

        [DataMember]
        [LugFieldInfo(15712, false, false)]
        public string EmploymentType { get; set; }

        [DataMember]
        [LugFieldInfo(15713, false, false)]
        public double? RequestedAnnualAllowance { get; set; }

        /// <summary>
        /// This is a plain bool, so an omitted value reads as false.
        /// </summary>
        [DataMember]
        [LugFieldInfo(9225, false, false)]
        public bool IsTwoPercentFlatRateTaxation { get; set; }
    }
}
