/*
 * Wraps an array of MonthRecord for bulk transfer; v1 exposes it as month-records-list and v2 as
 * month-records-batch, so the resource path depends on the version.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "month-records-list")]
    [RestResourceObject("hr", "v2", "month-records-batch")]
    public sealed class MonthRecordsBatch : BatchObjectBase
    {
        [DataMember]
        public MonthRecord[] BatchList { get; set; }
    }
}
