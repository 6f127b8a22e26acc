namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'accountable-employee' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "accountable-employees")]
    [LugFieldInfo(50101, true)]
    public sealed class AccountableEmployee : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the Surname property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50102)]
        public string Surname { get; set; }

        /// <summary>
        /// Gets or sets the FirstName property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50103)]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the PersonnelNumber property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50101)]
        public string PersonnelNumber { get; set; }

        /// <summary>
        /// Gets or sets the CompanyPersonnelNumber property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50104)]
        public string CompanyPersonnelNumber { get; set; }

        /// <summary>
        /// Gets or sets the DateOfCommencementOfEmployment property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50105)]
        public Date? DateOfCommencementOfEmployment { get; set; }

        /// <summary>
        /// Gets or sets the DateOfTerminationOfEmployment property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50106)]
        public Date? DateOfTerminationOfEmployment { get; set; }
    }
}
