/*
 * Stand-in for the Connect service bus: a group of process messages under one text.
 */
using System;
using System.Runtime.Serialization;

namespace Torderel.Connect.Contracts.Message
{
    [Serializable]
    [DataContract]
    public class MessageContainer
    {
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public ProcessMessage[] Messages { get; set; }
    }
}
