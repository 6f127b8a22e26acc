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
            var written = Ok(Run("PUT", route, "{\"Name\":\"Vertrieb Nord\"}")).Objects.Single();

            var read = Ok(Run("GET", route, subject: "GenericRead")).Objects.Single();
            Assert.Equal(new[] { id, id }, new[] { written.Id, read.Id });
            Assert.Equal("Vertrieb Nord", read is CostCenter ? ((CostCenter)read).Name : ((CostUnit)read).Name);
        }
    }
}
