namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Framework.ServiceBus;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// This class represents a data path
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    public sealed class DataPath : BusinessObject
    {
        /// <summary>
        /// Gets or sets the Path.
        /// </summary>
        [DataMember]
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the central clients enclosed in this data path.
        /// </summary>
        [DataMember]
        public CentralClient[] Clients { get; set; }
    }
}
