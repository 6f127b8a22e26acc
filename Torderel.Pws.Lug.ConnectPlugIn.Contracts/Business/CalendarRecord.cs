namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'calendar-record' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "calendar-records")]
    [RestResourceObject("hr", "v2", "calendar-records")]
    [LugFieldInfo(50200, 50202, 50200, true)]
    public sealed class CalendarRecord : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the personnelNumber property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13209, 50204, false, true)]
        public string PersonnelNumber { get; set; }

        /// <summary>
        /// Gets or sets the dateOfEmergence property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13220, 14342, false, true)]
        public Date DateOfEmergence { get; set; }

        /// <summary>
        /// Gets or sets the reasonForAbsenceId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13211, 14344, false, true)]
        public string ReasonForAbsenceId { get; set; }

        /// <summary>
        /// Gets or sets the salaryTypeId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13213, 14346)]
        public short? SalaryTypeId { get; set; }

        /// <summary>
        /// Gets or sets the costCenterId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13216, 14349)]
        public string CostCenterId { get; set; }

        /// <summary>
        /// Gets or sets the costUnitId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13217, 14350)]
        public string CostUnitId { get; set; }

        /// <summary>
        /// Gets or sets the hours property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13214, 14347, false, true)]
        public double? Hours { get; set; }

        /// <summary>
        /// Gets or sets the days property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13215, 14348, false, true)]
        public double? Days { get; set; }

        /// <summary>
        /// Gets or sets the differingFactor property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13218, 14351)]
        public double? DifferingFactor { get; set; }

        /// <summary>
        /// Gets or sets the differingPayChange property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(13219, 14352)]
        public double? DifferingPayChange { get; set; }

        /// <summary>
        /// Gets or sets the accountingMonth property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50201, 50205, true, false)]
        public string AccountingMonth { get; set; }
    }
}
