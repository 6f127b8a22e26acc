namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'calendar_records' batch REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "calendar-records-list")]
    [RestResourceObject("hr", "v2", "calendar-records-batch")]
    public sealed class CalendarRecordsBatch : BatchObjectBase
    {
        /// <summary>
        /// Gets or sets the calendar records of the batch.
        /// </summary>
        [DataMember]
        public CalendarRecord[] BatchList { get; set; }
    }
}
