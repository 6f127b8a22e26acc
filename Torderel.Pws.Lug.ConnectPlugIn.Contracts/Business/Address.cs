namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'address' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "address")]
    [RestResourceObject("hr", "v2", "address")]
    [LugFieldInfo(6993, true)]
    public sealed class Address : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the street property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(14520)]
        public string Street { get; set; }

        /// <summary>
        /// Gets or sets the houseNumber property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(14271)]
        public string HouseNumber { get; set; }

        /// <summary>
        /// Gets or sets the city property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5754)]
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the postalCode property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5753)]
        public string PostalCode { get; set; }

        /// <summary>
        /// Gets or sets the country property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5747)]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the addressAffix property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5755)]
        public string AddressAffix { get; set; }
    }
}
