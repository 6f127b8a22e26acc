/*
 * Reads through the generic read subject: one employee by id, the client's employee list, and an
 * hourly wage at reference dates on either side of a change. The error cases are a read before the
 * first history entry, a missing or malformed reference date, and an unknown id. Each error is
 * expected to stop the run with its specific message.
 */
using System.Linq;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Xunit;

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// GenericRead through the remote crosscut service: one resource, a list, history, and its errors.
    /// </summary>
    public sealed class ReadTests : JobTestBase
    {
        [Fact]
        public void ReadsOneResourceById()
        {
            var employee = Read<Employee>("/employees/00003").Single();

            Assert.Equal(new[] { "00003", "Weber", "Jonas", "P-102" }, new[] { employee.Id, employee.Surname, employee.FirstName, employee.CompanyPersonnelNumber });
        }

        [Fact]
        public void ReadsTheEmployeesOfAClient()
        {
            // The list comes back in personnel number order.
            Assert.Equal(new[] { "00001", "00002", "00003" }, Read<Employee>("/employees").Select(employee => employee.Id));
        }

        [Theory]
        [InlineData("2025-06-01", 15.5)]
        [InlineData("2026-06-01", 16.75)]
        public void ReadsTheHistoryEntryValidAtTheReferenceDate(string referenceDate, double amount)
        {
            // The same wage read at two reference dates yields the amount of the history entry
            // valid at each date.
            var wage = Read<HourlyWage>("/employees/00001/hourly-wages/stundenlohn_1", referenceDate).Single();

            Assert.Equal(amount, wage.Amount);
        }

        [Fact]
        public void ReadBeforeTheFirstHistoryEntryFindsNoEntry()
        {
            Fails(Run("GET", Route("/employees/00001/hourly-wages/stundenlohn_1", "2024-06-01"), subject: "GenericRead"), "HourlyWage has no history entry for the reference date.");
        }

        [Fact]
        public void OnlyAReadOfHistoryNeedsAReferenceDate()
        {
            // An employee read needs no reference date, while a list of hourly wages, which have
            // history, stops without one.
            Assert.Equal("Müller", Read<Employee>("/employees/00001", null).Single().Surname);

            Fails(Run("GET", Route("/employees/00001/hourly-wages", null), subject: "GenericRead"), "The reference date is missing.");
        }

        [Fact]
        public void AMalformedReferenceDateStops()
        {
            // A day-first date is refused; only the yyyy-MM-dd form is accepted.
            Fails(Run("GET", Route("/employees/00001", "01.06.2026"), subject: "GenericRead"), "The reference date '01.06.2026' is no date yyyy-MM-dd.");
        }

        [Fact]
        public void AnUnknownIdIsNotFound()
        {
            Fails(Run("GET", Route("/employees/00099"), subject: "GenericRead"), "Employee 00099 was not found.");
        }
    }
}
