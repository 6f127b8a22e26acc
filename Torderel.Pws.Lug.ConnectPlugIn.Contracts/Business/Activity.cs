namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Connect.Contracts.Rest;
    using Torderel.Framework.ServiceBus;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Represents the 'activity' REST resource.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "activity")]
    [RestResourceObject("hr", "v2", "activity")]
    [LugFieldInfo(6993, true)]
    [LugSubPersAgg("", 12733, 12733, 1)]
    [LugSubPersAgg("", 12748, 12748, 1)]
    public sealed class Activity : ServiceBusObject
    {
        /// <summary>
        /// Gets or sets the employeeType property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5795)]
        public string EmployeeType { get; set; }

        /// <summary>
        /// Gets or sets the activityType property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5799)]
        public string ActivityType { get; set; }

        /// <summary>
        /// Gets or sets the jobTitle property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(15329)]
        public string JobTitle { get; set; }

        /// <summary>
        /// Gets or sets the jobCarriedOut property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(15358)]
        public string JobCarriedOut { get; set; }

        /// <summary>
        /// Gets or sets the highestLevelOfEducation property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(15331)]
        public string HighestLevelOfEducation { get; set; }

        /// <summary>
        /// Gets or sets the highestLevelOfProfessionalTraining property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(15332)]
        public string HighestLevelOfProfessionalTraining { get; set; }

        /// <summary>
        /// Gets or sets the personnelLeasing property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(15334)]
        public string PersonnelLeasing { get; set; }

        /// <summary>
        /// Gets or sets the contractualStructure property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(15333)]
        public string ContractualStructure { get; set; }

        /// <summary>
        /// Gets or sets the formOfRemuneration property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(8501)]
        public string FormOfRemuneration { get; set; }

        /// <summary>
        /// Gets or sets the numberOfBusinessUnit property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5810)]
        public int? NumberOfBusinessUnit { get; set; }

        /// <summary>
        /// Gets or sets the department property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5816)]
        public string Department { get; set; }

        /// <summary>
        /// Gets or sets the employeeGroupAccounting property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5820)]
        public short? EmployeeGroupAccounting { get; set; }

        /// <summary>
        /// Gets or sets the individualCostCenterId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5840)]
        public string IndividualCostCenterId { get; set; }

        /// <summary>
        /// Gets or sets the individualCostUnitId property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(10297)]
        public string IndividualCostUnitId { get; set; }

        /// <summary>
        /// Gets or sets the weeklyWorkingHours property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6046)]
        public double? WeeklyWorkingHours { get; set; }

        /// <summary>
        /// Gets or sets the allocationOfWorkingHoursMonday property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6047)]
        public double? AllocationOfWorkingHoursMonday { get; set; }

        /// <summary>
        /// Gets or sets the allocationOfWorkingHoursTuesday property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6048)]
        public double? AllocationOfWorkingHoursTuesday { get; set; }

        /// <summary>
        /// Gets or sets the allocationOfWorkingHoursWednesday property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6049)]
        public double? AllocationOfWorkingHoursWednesday { get; set; }

        /// <summary>
        /// Gets or sets the allocationOfWorkingHoursThursday property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6050)]
        public double? AllocationOfWorkingHoursThursday { get; set; }

        /// <summary>
        /// Gets or sets the allocationOfWorkingHoursFriday property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6051)]
        public double? AllocationOfWorkingHoursFriday { get; set; }

        /// <summary>
        /// Gets or sets the allocationOfWorkingHoursSaturday property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6052)]
        public double? AllocationOfWorkingHoursSaturday { get; set; }

        /// <summary>
        /// Gets or sets the allocationOfWorkingHoursSunday property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(6053)]
        public double? AllocationOfWorkingHoursSunday { get; set; }

        /// <summary>
        /// Gets or sets the averageWorkingHours property.
        /// </summary>
        [DataMember]
        [LugFieldInfo(14614)]
        public double? AverageWorkingHours { get; set; }
    }
}
