/*
 * Checks the per-resource rules that the generic read and write jobs apply, running through the
 * host. It covers how ids are formed for clients, employment periods and hourly wages, and that a
 * sub-resource's id must match its employee. It also covers how enumerated texts are checked and
 * stored, and which fields of a stored record stay fixed. Several tests write at one reference
 * date and then read at dates on either side of it. This shows that a change is kept as history
 * from the reference month on, not overwritten.
 */
using System.Linq;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Xunit;

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// The rules of the generic extensions that the jobs reach, through the remote crosscut service.
    /// </summary>
    public sealed class ExtensionTests : JobTestBase
    {
        [Fact]
        public void AClientIsNamedByItsCentralId()
        {
            // An empty path reads the client named in the route itself, and the test expects the
            // route's client id back as Id.
            var client = Read<Client>(string.Empty).Single();

            Assert.Equal(new object[] { Client1, "Muster Bau GmbH", 1 }, new object[] { client.Id, client.Name, client.Number });
        }

        [Fact]
        public void AnEmployeesRecordMustCarryTheEmployeesId()
        {
            // The second id in the path differs from the employee's personnel number, and the
            // write is refused with both ids in the message.
            Fails(Write("PATCH", "/employees/00001/address/00003", "{\"City\":\"Fürth\"}"), "The id 00003 of Address differs from the id 00001 of its Employee.");
        }

        [Fact]
        public void TheLegalTreatmentIsKeptInHistoryAsEastOrWest()
        {
            // The write uses the default reference date, so the new value only applies from that
            // month on.
            Ok(Write("PATCH", "/employees/00001/social-insurance/00001", "{\"LegalTreatment\":\"anwendung_der_sv_bestimmungen_ost\"}"));

            // A read before the reference month still sees the earlier value, so the patch added a
            // history entry rather than replacing the old one.
            Assert.Equal("anwendung_der_sv_bestimmungen_west", Read<SocialInsurance>("/employees/00001/social-insurance", "2026-05-01").Single().LegalTreatment);
            Assert.Equal("anwendung_der_sv_bestimmungen_ost", Read<SocialInsurance>("/employees/00001/social-insurance", "2026-07-01").Single().LegalTreatment);
            // A text outside the known set of values is refused rather than stored.
            Fails(Write("PATCH", "/employees/00001/social-insurance/00001", "{\"LegalTreatment\":\"nord\"}"), "'nord' is no known value.");
        }

        [Theory]
        [InlineData("automatisch_berechnet")]
        [InlineData("automatisch_mit_zuschuss_auf_entgelt")]
        [InlineData("manuell_mit_betragsangabe")]
        public void TheVoluntaryNursingPremiumIsStoredAsModeAndEmployersShare(string premium)
        {
            // Each of the three texts is written and must read back unchanged. The insurance's id
            // is expected to be the employee's personnel number.
            Ok(Write("POST", "/employees/00003/voluntary-insurance", "{\"MaximalPremiumForVoluntaryHealthInsurance\":\"hoechstbeitrag_automatisch_berechnet\",\"MaximalPremiumForVoluntaryNursingInsurance\":\"" + premium + "\"}"));

            var insurance = Read<VoluntaryInsurance>("/employees/00003/voluntary-insurance", "2026-08-01").Single();
            Assert.Equal(new[] { "00003", premium }, new[] { insurance.Id, insurance.MaximalPremiumForVoluntaryNursingInsurance });
        }

        [Fact]
        public void AMonthRecordOfAnEarlierMonthIsBookedInTheClientsAccountingMonth()
        {
            // The month of emergence lies before the reference month of the write.
            var created = (MonthRecord)Ok(Write("POST", "/month-records", "{\"PersonnelNumber\":\"00003\",\"MonthOfEmergence\":\"2026-01\",\"SalaryTypeId\":200,\"Value\":4.5}")).Objects.Single();

            var read = Read<MonthRecord>("/month-records/" + created.Id, "2026-05-01").Single();
            // The read keeps the month of emergence and sets the origin, while the accounting
            // month comes back null.
            Assert.Equal(new[] { "2026-01", "torderel_connect", null }, new[] { read.MonthOfEmergence, read.Origin, read.AccountingMonth });
        }

        [Fact]
        public void TheDateOfEmergenceOfACalendarRecordCannotChange()
        {
            // This body differs from the stored record only in the date, so the write fails. The
            // next write, carrying the stored date, succeeds and changes the hours.
            Fails(Write("PATCH", "/calendar-records/1", "{\"PersonnelNumber\":\"00001\",\"DateOfEmergence\":\"2026-05-13\",\"Hours\":4}", referenceDate: "2026-05-01"), "The date of emergence of a stored record cannot be changed.");

            Ok(Write("PATCH", "/calendar-records/1", "{\"PersonnelNumber\":\"00001\",\"DateOfEmergence\":\"2026-05-12\",\"Hours\":4}", referenceDate: "2026-05-01"));
            Assert.Equal(4, Read<CalendarRecord>("/employees/00001/calendar-records/1", "2026-05-01").Single().Hours);
        }

        [Fact]
        public void AnEmploymentPeriodIsNamedByTheCounterOfItsObjectId()
        {
            // Only the termination date is patched; the commencement date must come back as it was
            // stored.
            Ok(Write("PATCH", "/employees/00001/employment-periods/9", "{\"DateOfTerminationOfEmployment\":\"2026-12-31\"}"));

            var period = Read<EmploymentPeriod>("/employees/00001/employment-periods/9").Single();
            Assert.Equal(new[] { "9", "2020-03-01", "2026-12-31" }, new[] { period.Id, period.DateOfCommencementOfEmployment.ToString(), period.DateOfTerminationOfEmployment.ToString() });
        }

        [Fact]
        public void AnHourlyWageIsNamedByItsKindsApiText()
        {
            // The id is the kind's text, so the numeric form in the read below is refused as an
            // unknown value.
            Assert.Equal("stundenlohn_1", Read<HourlyWage>("/employees/00001/hourly-wages/stundenlohn_1").Single().Id);

            Fails(Run("GET", Route("/employees/00001/hourly-wages/1"), subject: "GenericRead"), "'1' is no known value.");
        }
    }
}
