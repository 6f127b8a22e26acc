/*
 * Carries an employee's name, birth, nationality, marital status, sex and social security details
 * as a REST resource in v1 and v2. Every member is a DataMember with LugFieldInfo, so each one
 * takes part in reflection-based field mapping.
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
    /// Its class-level LugFieldInfo has the same first argument as SocialInsurance, Taxation and
    /// TaxCard, so these four types share that value in any lookup keyed on it.
    /// </summary>
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    [DsbKnownType]
    [RestResourceObject("hr", "v1", "personal-data")]
    [RestResourceObject("hr", "v2", "personal-data")]
    [LugFieldInfo(6993, true, false)]
    public sealed class PersonalData : ServiceBusObject
    {
        /// <summary>
        /// DataMember is given no Name, so the property name is the wire name, and renaming a
        /// property breaks existing clients.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5742, false, false)]
        public string FirstName { get; set; }

        [DataMember]
        [LugFieldInfo(5738, false, false)]
        public string Surname { get; set; }

        [DataMember]
        [LugFieldInfo(5744, false, false)]
        public string NameAffix { get; set; }

        [DataMember]
        [LugFieldInfo(5743, false, false)]
        public string AcademicTitle { get; set; }

        [DataMember]
        [LugFieldInfo(5745, false, false)]
        public string NamePrefix { get; set; }

        [DataMember]
        [LugFieldInfo(5741, false, false)]
        public string BirthName { get; set; }

        [DataMember]
        [LugFieldInfo(5756, false, false)]
        public string BirthNameAffix { get; set; }

        [DataMember]
        [LugFieldInfo(5757, false, false)]
        public string BirthNamePrefix { get; set; }

        /// <summary>
        /// Date? lets an omitted date arrive as null rather than as a default value.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5758, false, false)]
        public Date? DateOfBirth { get; set; }

        [DataMember]
        [LugFieldInfo(5759, false, false)]
        public string PlaceOfBirth { get; set; }

        [DataMember]
        [LugFieldInfo(5761, false, false)]
        public string CountryOfBirth { get; set; }

        [DataMember]
        [LugFieldInfo(5768, false, false)]
        public short? Nationality { get; set; }

        [DataMember]
        [LugFieldInfo(5766, false, false)]
        public string MartialStatus { get; set; }

        [DataMember]
        [LugFieldInfo(5764, false, false)]
        public string Sex { get; set; }

        [DataMember]
        [LugFieldInfo(5765, false, false)]
        public string SocialSecurityNumber { get; set; }

        /// <summary>
        /// InitialDayOfEntrance is the only member here whose last LugFieldInfo flag is true.
        /// </summary>
        [DataMember]
        [LugFieldInfo(5785, false, true)]
        public Date? InitialDayOfEntrance { get; set; }
    }
}
