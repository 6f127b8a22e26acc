/*
 * Sends requests without naming a subject and leaves the host to handle them by method and route.
 * Reads cover the list and a single accountable employee. A PUT creates a cost center or cost unit
 * and a second PUT changes it. The error cases expect an unknown client GUID, a client segment
 * that is no GUID, an unknown employee and an incomplete body to each stop the run with an error
 * message.
 */
using System.Linq;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Xunit;
using AccountableEmployee = Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2.AccountableEmployee;

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// The four REST operations of 002, each through the host's step sequence.
    /// </summary>
    public sealed class OperationTests : HostTestBase
    {
        [Fact]
        public void ListReadReturnsTheClientsAccountableEmployees()
        {
            var result = Ok(Run("GET", "/hr/v2/clients/" + Client1 + "/accountable-employees?reference-date=2026-12-01"));

            // Personnel number 00002, which the generic read lists as one of the client's
            // employees, is not expected among the accountable employees at this date.
            Assert.Equal(new[] { "00001", "00003" }, result.Objects.Cast<AccountableEmployee>().Select(employee => employee.Id));
        }

        [Fact]
        public void SingleReadReturnsTheEmployeeOfTheRoute()
        {
            var employee = (AccountableEmployee)Ok(Run("GET", "/hr/v2/clients/" + Client1 + "/accountable-employees/00003?reference-date=2026-12-01")).Objects.Single();

            Assert.Equal("Weber", employee.Surname);
        }

        [Theory]
        [InlineData("cost-centers", "200")]
        [InlineData("cost-units", "K20")]
        public void PutOfANewIdCreatesItAndPutOfItAgainChangesIt(string resource, string id)
        {
            var route = "/hr/v2/clients/" + Client1 + "/" + resource + "/" + id + "?reference-date=2026-12-01";
            Ok(Run("PUT", route, "{\"Name\":\"Vertrieb\"}"));
            // The second PUT to the same id must change the object created by the first, not fail
            // or add another.
            var written = Ok(Run("PUT", route, "{\"Name\":\"Vertrieb Nord\"}")).Objects.Single();

            // Only this read names a subject; both writes went through without one.
            var read = Ok(Run("GET", route, subject: "GenericRead")).Objects.Single();
            Assert.Equal(new[] { id, id }, new[] { written.Id, read.Id });
            // The type of the object read depends on the resource, so the name is taken from
            // whichever of the two types it is.
            Assert.Equal("Vertrieb Nord", read is CostCenter ? ((CostCenter)read).Name : ((CostUnit)read).Name);
        }

        [Fact]
        public void TheRoutesClientDecidesWhoseEmployeesAreRead()
        {
            // Both clients share the data path but have different client numbers, so an employee
            // of client 1 is not found under client 2.
            Fails(Run("GET", "/hr/v2/clients/" + Client2 + "/accountable-employees/00003?reference-date=2026-12-01"), "was not found");
        }

        [Theory]
        [InlineData("GET", "/hr/v2/clients/6f1c2a40-5b7e-4c3d-9a8e-1d2b3c4d5e09/accountable-employees", null, "knows no productivity")]
        [InlineData("GET", "/hr/v2/clients/1/accountable-employees", null, "is not a GUID")]
        [InlineData("GET", "/hr/v2/clients/" + Client1 + "/accountable-employees/00099?reference-date=2026-12-01", null, "00099 was not found")]
        [InlineData("PUT", "/hr/v2/clients/" + Client1 + "/cost-centers/300?reference-date=2026-12-01", "{}", "not complete")]
        public void ErrorsEndInProcessMessages(string method, string route, string body, string text)
        {
            // The GET cases pass a null body.
            Fails(Run(method, route, body), text);
        }
    }
}
