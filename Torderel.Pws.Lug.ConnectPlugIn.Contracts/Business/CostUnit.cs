namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'cost-unit' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "cost-units")]
    [RestResourceObject("hr", "v2", "cost-units")]
    [LugFieldInfo(10256, true)]
    public sealed class CostUnit : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the Name property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(10259, false, true)]
        public string Name { get; set; }
    }
}
