/*
 * Stand-in for the Connect service bus: the base of every object that travels on the bus. Id names
 * the object; Parent links a resource to the resource above it in a route.
 */
using System;
using System.Runtime.Serialization;

namespace Torderel.Framework.ServiceBus
{
    [Serializable]
    [DataContract]
    public class BusinessObject
    {
        [DataMember]
        public string Id { get; set; }

        public BusinessObject Parent { get; set; }
    }
}
