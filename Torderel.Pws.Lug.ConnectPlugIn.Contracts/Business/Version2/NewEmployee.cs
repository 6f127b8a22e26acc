/*
 * Carries the name, personnel number, first accounting month and date of commencement of
 * employment for the v2 new-employee resource only.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2
{
    /// <summary>
    /// Unlike AccountableEmployee, it has no LugFieldInfo at all, so reflection-based field mapping
    /// finds nothing here; ApiVersion(2) marks it as a v2 type.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v2", "new-employee")]
    [ApiVersion(2)]
    public sealed class NewEmployee : ServiceBusObject
    {
        [DataMember]
        public string Surname { get; set; }

        [DataMember]
        public string FirstName { get; set; }

        [DataMember]
        public string PersonnelNumber { get; set; }

        [DataMember]
        public string FirstAccountingMonth { get; set; }

        [DataMember]
        public Date? DateOfCommencementOfEmployment { get; set; }
    }
}
