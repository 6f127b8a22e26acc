namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'employment-period' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "employment-periods")]
    [RestResourceObject("hr", "v2", "employment-periods")]
    [LugFieldInfo(50301, true)]
    public sealed class EmploymentPeriod : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the DateOfCommencementOfEmployment property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5786, false, true)]
        public Date? DateOfCommencementOfEmployment { get; set; }

        /// <summary>
        /// Gets or sets the DateOfTerminationOfEmployment property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5787)]
        public Date? DateOfTerminationOfEmployment { get; set; }
    }
}
