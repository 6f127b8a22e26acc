/*
 * Stand-in for the Connect service bus: one message of a process, with its severity.
 */
using System;
using System.Runtime.Serialization;

namespace Torderel.Connect.Contracts.Message
{
    [Serializable]
    [DataContract]
    public class ProcessMessage
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public Severity Severity { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public string Reason { get; set; }

        [DataMember]
        public string InternalInformation { get; set; }

        [DataMember]
        public string HelpLink { get; set; }
    }
}
