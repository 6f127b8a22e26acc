namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'client' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "clients")]
    [RestResourceObject("hr", "v2", "clients")]
    [LugFieldInfo(5001, true)]
    public sealed class Client : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the Name property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5007, false, true)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the Client number.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5001, false, true)]
        public int? Number { get; set; }

        /// <summary>
        /// Gets or sets the Consultant number.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5000, false, true)]
        public int? ConsultantNumber { get; set; }
    }
}
