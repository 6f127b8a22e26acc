namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'cost-center' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "cost-centers")]
    [RestResourceObject("hr", "v2", "cost-centers")]
    [LugFieldInfo(5555, true)]
    public sealed class CostCenter : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the Name property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5558, false, true)]
        public string Name { get; set; }
    }
}
