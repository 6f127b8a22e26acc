namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'gross-payment' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "gross-payments")]
    [RestResourceObject("hr", "v2", "gross-payments")]
    [LugFieldInfo(6081, true)]
    [LugHistPersAgg(6096, 1)]
    public sealed class GrossPayment : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the SalaryTypeId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6084, false, true)]
        public short? SalaryTypeId { get; set; }

        /// <summary>
        /// Gets or sets the Amount property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6089, false, true)]
        public double? Amount { get; set; }

        /// <summary>
        /// Gets or sets the Reduction property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6091)]
        public string Reduction { get; set; }

        /// <summary>
        /// Gets or sets the CostCenterAllocationId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6093)]
        public string CostCenterAllocationId { get; set; }

        /// <summary>
        /// Gets or sets the CostUnitAllocationId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(10344)]
        public string CostUnitAllocationId { get; set; }
    }
}
