namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Framework.ServiceBus;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents a data path list.
    /// <para><b>important to differentiate single- and multi-client requests on LUG side: ApiVersion 1 = single client only, ApiVersion 2 = list with multiple clients</b></para>
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    public sealed class DataPathList : BusinessObject
    {
        /// <summary>
        /// Gets or sets the data path list.
        /// </summary>
        [DataMember]
        public DataPath[] DataPaths { get; set; }

        /// <summary>
        /// Gets or sets whether this is actually a singlle client request.
        /// <para><b>true means this is a single client request. false means this might not be a complete request. In both cases see contract element descriptibons.</b></para>
        /// <para><b>Processing a multi-client requests MUST check this flag, the existence of multiple clients, multiple data paths or the combination of both!</b></para>
        /// </summary>
        [DataMember]
        public bool IsSingleClientRequest { get; set; }

        /// <summary>
        /// Gets or sets an API Version for the request.
        /// This version can be explored by target systems to provide appropritate response data in case of varying API versions.
        /// A target system can deliver API version conform data in its response.
        /// Suggested values:
        /// 1 = VersionID for an old API. Provide backwards compatible result data when target system is updated.
        /// 2 = VersionID for a new or modified API.
        /// Although there are version numbers on contract namespace level, this is a contract design time concern.
        /// This property is here to enable a life time management of a online contracty.
        /// </summary>
        [DataMember]
        public int ApiVersion { get; set; }
    }
}
