namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'employee' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "employees")]
    [RestResourceObject("hr", "v2", "employees")]
    [LugFieldInfo(6993, true)]
    public sealed class Employee : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the surname property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5738)]
        public string Surname { get; set; }

        /// <summary>
        /// Gets or sets the first name property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5742)]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the company personnel number property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(15967)]
        public string CompanyPersonnelNumber { get; set; }
    }
}
