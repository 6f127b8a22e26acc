namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'hourly-wage' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "hourly-wages")]
    [RestResourceObject("hr", "v2", "hourly-wages")]
    [LugFieldInfo(6097, true)]
    [LugHistPersAgg(6101, 1)]
    public sealed class HourlyWage : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the Amount property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6100, false, true)]
        public double? Amount { get; set; }
    }
}
