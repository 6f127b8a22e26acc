/*
 * Describes an employee with name, company personnel number, and the commencement and termination
 * dates of employment for the v2 accountable-employees resource. LugFieldInfo is on the class and
 * on each member.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2
{
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v2", "accountable-employees")]
    [ApiVersion(2)]
    [LugFieldInfo(50101, true, false)]
    public sealed class AccountableEmployee : ServiceBusObject
    {
        [DataMember]
        [LugFieldInfo(50102, false, false)]
        public string Surname { get; set; }

        [DataMember]
        [LugFieldInfo(50103, false, false)]
        public string FirstName { get; set; }

        /// <summary>
        /// The member here is named CompanyPersonnelNumber, whereas NewEmployee and MonthRecord use
        /// PersonnelNumber, so the wire names differ.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50104, false, false)]
        public string CompanyPersonnelNumber { get; set; }

        [DataMember]
        [LugFieldInfo(50105, false, false)]
        public Date? DateOfCommencementOfEmployment { get; set; }

        /// <summary>
        /// Both dates are Date? and may be null, and nothing in this type requires termination to
        /// fall after commencement.
        /// </summary>
        [DataMember]
        [LugFieldInfo(50106, false, false)]
        public Date? DateOfTerminationOfEmployment { get; set; }
    }
}
