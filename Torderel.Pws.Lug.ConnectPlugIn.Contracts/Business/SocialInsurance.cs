/*
 * Carries an employee's social insurance contribution classes, allocation method, legal treatment
 * and health insurer identifiers as a v1 and v2 REST resource. Each member has LugFieldInfo, and
 * the class shares its class-level value with PersonalData, Taxation and TaxCard.
 */
using System;
using System.Runtime.Serialization;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Rest;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "social-insurance")]
    [RestResourceObject("hr", "v2", "social-insurance")]
    [LugFieldInfo(6993, true, false)]
    public sealed class SocialInsurance : ServiceBusObject
    {
        /// <summary>
        /// Contribution classes are strings, so leading zeros or letters sent by the client are
        /// kept exactly as given.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5874, false, false)]
        public string ContributionClassHealthInsurance { get; set; }

        [DataMember]
        [LugFieldInfo(5875, false, false)]
        public string ContributionClassPensionInsurance { get; set; }

        [DataMember]
        [LugFieldInfo(5876, false, false)]
        public string ContributionClassUnemploymentInsurance { get; set; }

        [DataMember]
        [LugFieldInfo(5877, false, false)]
        public string ContributionClassNursingInsurance { get; set; }

        /// <summary>
        /// This is a non-nullable bool, so if the member is missing from the payload it becomes
        /// false.
        /// </summary>
        [DataMember]
        [LugFieldInfo(9579, false, false)]
        public bool IsAdditionalContributionToNursingInsuranceForChildlessIgnored { get; set; }

        [DataMember]
        [LugFieldInfo(5889, false, false)]
        public string AllocationMethod { get; set; }

        [DataMember]
        [LugFieldInfo(5928, false, false)]
        public string LegalTreatment { get; set; }

        /// <summary>
        /// The insurer company number is int? and the branch office is short?, so null means the
        /// value was not sent, and a branch office above 32767 cannot be represented.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5930, false, false)]
        public int? CompanyNumberOfHealthInsurer { get; set; }

        [DataMember]
        [LugFieldInfo(5931, false, false)]
        public short? BranchOfficeOfHealthInsurer { get; set; }
    }
}
