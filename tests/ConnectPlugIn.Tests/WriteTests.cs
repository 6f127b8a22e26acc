/*
 * Covers the writing subjects through the host. POST creates, PUT must carry every writable
 * property, and PATCH changes only the properties sent. PUT with the allow-create subject creates
 * or updates by id, and DELETE removes. The write-path rules checked are mandatory, read-only and
 * unknown fields, when an id may or must be given, and history entries added from the reference
 * month. A permission file that grants nothing must lock the application; that last test rewrites
 * the shared file and restores it in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using Torderel.Pws.Basis.IamHelper;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Xunit;

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// GenericWrite, GenericWriteAllowCreate and GenericDelete through the remote crosscut service,
    /// and the rules of the write path.
    /// </summary>
    public sealed class WriteTests : JobTestBase
    {
        [Fact]
        public void PostCreatesAResource()
        {
            var created = (MonthRecord)Ok(Write("POST", "/month-records", "{\"PersonnelNumber\":\"00003\",\"MonthOfEmergence\":\"2026-06\",\"SalaryTypeId\":200,\"Value\":4.5}")).Objects.Single();

            var read = Read<MonthRecord>("/month-records/" + created.Id).Single();
            // SalaryTypeId is expected as a boxed short, because Equal on object arrays compares
            // boxed values, and an int 200 would not equal a short 200.
            Assert.Equal(new object[] { "00003", (short?)200, 4.5 }, new object[] { read.PersonnelNumber, read.SalaryTypeId, read.Value });
        }

        [Fact]
        public void PutUpdatesEveryWritableProperty()
        {
            Ok(Write("PUT", "/employees/00003", "{\"Surname\":\"Wolf\",\"FirstName\":\"Jana\",\"CompanyPersonnelNumber\":\"P-200\"}"));

            var employee = Read<Employee>("/employees/00003").Single();
            Assert.Equal(new[] { "Wolf", "Jana", "P-200" }, new[] { employee.Surname, employee.FirstName, employee.CompanyPersonnelNumber });
        }

        [Fact]
        public void PutOfSomeWritablePropertiesIsIncomplete()
        {
            // One of the three writable properties is not enough for PUT, which is refused as
            // incomplete.
            Fails(Write("PUT", "/employees/00003", "{\"Surname\":\"Wolf\"}"), "The object to write is not complete.");
        }

        [Fact]
        public void PatchWritesOnlyThePropertiesWritten()
        {
            Ok(Write("PATCH", "/employees/00003", "{\"Surname\":\"Wolf\"}"));

            var employee = Read<Employee>("/employees/00003").Single();
            // The two properties left out of the body keep their stored values.
            Assert.Equal(new[] { "Wolf", "Jonas", "P-102" }, new[] { employee.Surname, employee.FirstName, employee.CompanyPersonnelNumber });
        }

        [Theory]
        [InlineData("20")]
        [InlineData("10")]
        public void PutWithAllowCreateCreatesAMissingIdAndUpdatesAnExistingOne(string id)
        {
            // The theory writes one id that is expected to be missing and one expected to exist.
            // Both must come back with the id from the route and the values sent.
            var written = Ok(Write("PUT", "/departments/" + id, "{\"Name\":\"Lager\",\"ContactPerson\":\"Herr Ost\"}", "GenericWriteAllowCreate")).Objects.Single();

            var read = Read<Department>("/departments/" + id).Single();
            Assert.Equal(new[] { id, id, "Lager", "Herr Ost" }, new[] { written.Id, read.Id, read.Name, read.ContactPerson });
        }

        [Fact]
        public void AnUpdateOfAHistoricalResourceAddsAnEntryFromTheReferenceMonth()
        {
            Ok(Write("PATCH", "/employees/00001/hourly-wages/stundenlohn_1", "{\"Amount\":18.0}"));

            // Before the reference month of the write, the earlier amount is still returned.
            Assert.Equal(16.75, Read<HourlyWage>("/employees/00001/hourly-wages/stundenlohn_1", "2026-05-01").Single().Amount);
            Assert.Equal(18.0, Read<HourlyWage>("/employees/00001/hourly-wages/stundenlohn_1", "2026-07-01").Single().Amount);
        }

        [Fact]
        public void DeleteRemovesTheResource()
        {
            // The route has no query because DELETE refuses a reference date, as the next test
            // expects.
            Ok(Run("DELETE", Route("/month-records/1", null), subject: "GenericDelete"));

            Fails(Run("GET", Route("/month-records/1", "2026-05-01"), subject: "GenericRead"), "MonthRecord 1 was not found.");
        }

        [Fact]
        public void DeleteRefusesAReferenceDate()
        {
            Fails(Run("DELETE", Route("/month-records/1"), subject: "GenericDelete"), "The request must not have a reference date.");
        }

        [Fact]
        public void AMissingMandatoryFieldIsNamedAndStopsTheCreate()
        {
            // The body leaves out Value.
            var result = Write("POST", "/month-records", "{\"PersonnelNumber\":\"00003\",\"MonthOfEmergence\":\"2026-06\",\"SalaryTypeId\":200}");

            Fails(result, "One or more mandatory fields are missing.");
            // Besides the summary error, each missing field gets its own message naming it.
            Assert.Contains(result.Messages, message => message.Description == "Mandatory field Value is missing.");
        }

        [Theory]
        [InlineData("Origin", "Field Origin is read-only.")]
        [InlineData("Remark", "Field Remark does not exist.")]
        public void OnlyWritablePropertiesOfTheResourceCanBeWritten(string property, string message)
        {
            // PersonnelNumber is sent along, so the only offending field is the one under test.
            Fails(Write("PATCH", "/month-records/1", "{\"PersonnelNumber\":\"00001\",\"" + property + "\":\"x\"}", referenceDate: "2026-05-01"), message);
        }

        [Theory]
        [InlineData("POST", "/month-records/1", "A new object must not have an id.")]
        [InlineData("PATCH", "/month-records", "Mandatory field Id is missing.")]
        public void OnlyACreateGoesWithoutAnId(string method, string path, string message)
        {
            // An id in the path of a POST is refused, while a PATCH without one fails because Id
            // is a mandatory field.
            Fails(Write(method, path, "{\"PersonnelNumber\":\"00001\",\"Value\":3}"), message);
        }

        [Fact]
        public void ABooleanIsWrittenAndReadBack()
        {
            Ok(Write("PATCH", "/employees/00001/taxation/00001", "{\"IsTwoPercentFlatRateTaxation\":true}"));

            // The list path returns the employee's single taxation entry, and the boolean must
            // read back as true.
            Assert.True(Read<Taxation>("/employees/00001/taxation").Single().IsTwoPercentFlatRateTaxation);
        }

        [Fact]
        public void ARefusedComponentLocksTheApplication()
        {
            var settings = Path.Combine(AppContext.BaseDirectory, SettingsPermissionService.SettingsFileName);
            // The original contents are kept so the finally block can put them back.
            var allowed = File.ReadAllText(settings);
            // A file holding only a comment line grants no component.
            File.WriteAllText(settings, "# nothing granted" + Environment.NewLine);
            try
            {
                Fails(Run("GET", Route("/employees/00001"), subject: "GenericRead"), "The application is locked for the current user.");
            }
            finally
            {
                // Restoring the file in finally lets later tests run with their permissions even
                // when the assertion fails.
                File.WriteAllText(settings, allowed);
            }
        }
    }
}
