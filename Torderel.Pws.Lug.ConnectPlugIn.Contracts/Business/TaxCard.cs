/*
 * Carries tax card data as a v1 and v2 REST resource: tax class, child allowances, factor,
 * denominations, and monthly and annual allowances. Every member is nullable, so a client may send
 * only some of them.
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
    [RestResourceObject("hr", "v1", "tax-card")]
    [RestResourceObject("hr", "v2", "tax-card")]
    [LugFieldInfo(6993, true, false)]
    public sealed class TaxCard : ServiceBusObject
    {
        /// <summary>
        /// TaxClass is short?, while ChildTaxAllowances is double? and can therefore carry
        /// fractional values such as 0.5.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5998, false, false)]
        public short? TaxClass { get; set; }

        [DataMember]
        [LugFieldInfo(5999, false, false)]
        public double? ChildTaxAllowances { get; set; }

        [DataMember]
        [LugFieldInfo(14787, false, false)]
        public double? Factor { get; set; }

        [DataMember]
        [LugFieldInfo(6000, false, false)]
        public string Denomination { get; set; }

        [DataMember]
        [LugFieldInfo(6001, false, false)]
        public string SpousesDenomination { get; set; }

        /// <summary>
        /// The monthly and annual allowances are separate members, and nothing here derives one
        /// from the other.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6003, false, false)]
        public double? MonthlyTaxAllowance { get; set; }

        [DataMember]
        [LugFieldInfo(6002, false, false)]
        public double? AnnualTaxAllowance { get; set; }
    }
}
