namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Framework.ServiceBus;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents a central client.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    public sealed class CentralClient : BusinessObject
    {
        /// <summary>
        /// Gets or sets the Clientnumber we are looking for if any.
        /// </summary>
        [DataMember]
        public int ClientNumber { get; set; }

        /// <summary>
        /// Gets or sets the Consultant number we are looking for.
        /// </summary>
        [DataMember]
        public int ConsultantNumber { get; set; }
    }
}
