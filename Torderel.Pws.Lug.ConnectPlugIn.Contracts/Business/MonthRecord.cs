/*
 * Describes one payroll entry for a personnel number and month. It is exposed as a REST resource
 * under both v1 and v2 and serialized with DataContractSerializer. Each mapped member is tagged
 * with LugFieldInfo so that field-mapping code can read its identifiers by reflection. Instances
 * travel singly or grouped in MonthRecordsBatch.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    /// <summary>
    /// The type is registered for v1 and v2 at the same path, so any change to its members reaches
    /// clients of both versions.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "month-records")]
    [RestResourceObject("hr", "v2", "month-records")]
    [LugFieldInfo(50000, 50002, 50000, true, false)]
    public sealed class MonthRecord : ServiceBusObject
    {
        [DataMember]
        [LugFieldInfo(13195, 50003, false, true)]
        public string PersonnelNumber { get; set; }

        [DataMember]
        [LugFieldInfo(13203, 14338, false, true)]
        public string MonthOfEmergence { get; set; }

        [DataMember]
        [LugFieldInfo(13196, 14330, false, true)]
        public short? SalaryTypeId { get; set; }

        [DataMember]
        [LugFieldInfo(13198, 14333, false, false)]
        public string CostCenterId { get; set; }

        [DataMember]
        [LugFieldInfo(13199, 14334, false, false)]
        public string CostUnitId { get; set; }

        [DataMember]
        [LugFieldInfo(13197, 14331, false, true)]
        public double? Value { get; set; }

        [DataMember]
        [LugFieldInfo(13200, 14335, false, false)]
        public double? DifferingFactor { get; set; }

        [DataMember]
        [LugFieldInfo(13201, 14336, false, false)]
        public double? DifferingPayChange { get; set; }

        /// <summary>
        /// ProcessingKey is the only member here without LugFieldInfo, so reflection-based field
        /// mapping finds nothing for it, although it is still serialized.
        /// </summary>
        [DataMember]
        public string ProcessingKey { get; set; }

        [DataMember]
        [LugFieldInfo(50001, 50004, true, false)]
        public string Origin { get; set; }

        [DataMember]
        [LugFieldInfo(13202, 14337, true, false)]
        public string AccountingMonth { get; set; }
    }
}
