namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'department' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "departments")]
    [RestResourceObject("hr", "v2", "departments")]
    [LugFieldInfo(5574, true)]
    public sealed class Department : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the Name property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5577, false, true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the ContactPerson property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5578, false, true)]
        public string ContactPerson { get; set; }
    }
}
