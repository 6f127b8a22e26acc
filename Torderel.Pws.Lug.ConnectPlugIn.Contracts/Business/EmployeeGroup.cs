namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'employee-group' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "employee-groups")]
    [RestResourceObject("hr", "v2", "employee-groups")]
    [LugFieldInfo(9807, true)]
    public sealed class EmployeeGroup : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the Name property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(10104, false, true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the ClearingAccountId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5363)]
        public int? ClearingAccountId { get; set; }
    }
}
