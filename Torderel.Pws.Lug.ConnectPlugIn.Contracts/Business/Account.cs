namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents the 'account' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "account")]
    [RestResourceObject("hr", "v2", "account")]
    [LugFieldInfo(6993, true)]
    public sealed class Account : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the iban property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(12322)]
        public string Iban { get; set; }

        /// <summary>
        /// Gets or sets the bic property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(12323)]
        public string Bic { get; set; }

        /// <summary>
        /// Gets or sets the differingAccountHolder property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5779)]
        public string DifferingAccountHolder { get; set; }
    }
}
