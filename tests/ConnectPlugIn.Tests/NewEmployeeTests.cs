/*
 * Creates employees through the new-employee action, which is run directly by its full type name
 * on a route without a reference date. The success theory covers one client that already has
 * employees and one that has none, then reads the new employee back. The failing cases cover a
 * personnel number that is already taken, a missing commencement date, and a first accounting
 * month that is not in year-month form.
 */
using System.Linq;
using ConnectHost;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Xunit;

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// NewEmployeeAction through the remote crosscut service.
    /// </summary>
    public sealed class NewEmployeeTests : JobTestBase
    {
        private const string Action = "Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessActions.NewEmployeeAction";

        private static HostResult Create(string client, string body)
        {
            // The null reference date leaves the query off the route.
            return Host.Run("POST", Route("/new-employee", null, client), body, Action);
        }

        /// <summary>Client 1 has employees; client 2 has none yet.</summary>
        [Theory]
        [InlineData(Client1)]
        [InlineData(Client2)]
        public void CreatesAnEmployeeOfTheClient(string client)
        {
            var body = "{\"PersonnelNumber\":\"00010\",\"Surname\":\"Klein\",\"FirstName\":\"Lena\",\"FirstAccountingMonth\":\"2026-06\",\"DateOfCommencementOfEmployment\":\"2026-06-01\"}";
            // Objects holds exactly the one created employee, whose Id is the personnel number
            // sent.
            var created = (Employee)Ok(Create(client, body)).Objects.Single();

            Assert.Equal(new[] { "00010", "Klein", "Lena" }, new[] { created.Id, created.Surname, created.FirstName });
            Assert.Equal("Klein", Read<Employee>("/employees/00010", client: client).Single().Surname);
        }

        [Theory]
        [InlineData("\"PersonnelNumber\":\"00001\",\"FirstAccountingMonth\":\"2026-06\",\"DateOfCommencementOfEmployment\":\"2026-06-01\"", "Employee could not be created.")]
        [InlineData("\"PersonnelNumber\":\"00010\",\"FirstAccountingMonth\":\"2026-06\"", "The object to write is not complete.")]
        [InlineData("\"PersonnelNumber\":\"00010\",\"FirstAccountingMonth\":\"06/2026\",\"DateOfCommencementOfEmployment\":\"2026-06-01\"", "The object to write is not complete.")]
        public void AnIncompleteOrTakenEmployeeIsNotCreated(string fields, string message)
        {
            // Each case adds its fields to the same name fields, so only the listed fields differ
            // between cases.
            Fails(Create(Client1, "{\"Surname\":\"Klein\",\"FirstName\":\"Lena\"," + fields + "}"), message);
        }
    }
}
