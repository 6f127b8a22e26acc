/*
 * Describes an employee's basic vacation entitlement, current-year entitlement and days left over
 * from the previous year as a v1 and v2 REST resource with LugFieldInfo mapping.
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
    /// Like PrivateInsurance and VoluntaryInsurance, this type also carries LugHistPersAgg, with 1
    /// as its second argument.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "vacation-entitlement")]
    [RestResourceObject("hr", "v2", "vacation-entitlement")]
    [LugFieldInfo(17245, true, false)]
    [LugHistPersAgg(50302, 1)]
    public sealed class VacationEntitlement : ServiceBusObject
    {
        /// <summary>
        /// The values are double?, so half days such as 12.5 fit, and null means the value was not
        /// sent.
        /// </summary>
        [DataMember]
        [LugFieldInfo(17246, false, true)]
        public double? BasicVacationEntitlement { get; set; }

        [DataMember]
        [LugFieldInfo(6074, false, false)]
        public double? CurrentYearVacationEntitlement { get; set; }

        [DataMember]
        [LugFieldInfo(6075, false, false)]
        public double? RemainingDaysOfVacationPreviousYear { get; set; }
    }
}
