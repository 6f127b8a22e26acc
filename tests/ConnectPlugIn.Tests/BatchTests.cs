/*
 * Tests the batch-writing subject through the host against a fresh copy of the sample data. Each
 * batch mixes known personnel numbers with one unknown number, and the tests expect the known ones
 * to be written anyway. Version 1 answers with one batch object that holds the written records,
 * plus error messages numbered by position. Version 2 answers with succeeded and failed elements,
 * identified by their one-based position in the request. A batch in which nothing can be written
 * stops the run.
 */
using System.Linq;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2;
using Xunit;

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// GenericBatchWrite through the remote crosscut service: the API version 1 batch result and the
    /// version 2 BatchResponse.
    /// </summary>
    public sealed class BatchTests : JobTestBase
    {
        /// <summary>
        /// Of the three elements, only the second names a personnel number the sample data lacks.
        /// So positions 1 and 3 should succeed and position 2 should fail.
        /// </summary>
        private const string CalendarRecords = "{\"BatchList\":["
            + "{\"PersonnelNumber\":\"00003\",\"DateOfEmergence\":\"2026-06-04\",\"ReasonForAbsenceId\":\"U\",\"Hours\":8,\"Days\":1},"
            + "{\"PersonnelNumber\":\"00099\",\"DateOfEmergence\":\"2026-06-04\",\"ReasonForAbsenceId\":\"U\",\"Hours\":8,\"Days\":1},"
            + "{\"PersonnelNumber\":\"00001\",\"DateOfEmergence\":\"2026-06-05\",\"ReasonForAbsenceId\":\"K\",\"Hours\":6,\"Days\":1}]}";

        [Fact]
        public void Version1ReturnsTheRecordsWrittenAndNumbersTheMessagesOfAFailedElement()
        {
            var body = "{\"BatchList\":[{\"PersonnelNumber\":\"00003\",\"MonthOfEmergence\":\"2026-06\",\"SalaryTypeId\":200,\"Value\":4.5},"
                + "{\"PersonnelNumber\":\"00099\",\"MonthOfEmergence\":\"2026-06\",\"SalaryTypeId\":200,\"Value\":1},"
                + "{\"PersonnelNumber\":\"00001\",\"MonthOfEmergence\":\"2026-06\",\"SalaryTypeId\":201,\"Value\":2}]}";
            var result = Ok(Run("POST", Route("/month-records-list", version: "v1"), body, "GenericBatchWrite"));
            // Version 1 returns exactly one batch object, so Single both takes it and asserts that
            // count.
            var batch = (MonthRecordsBatch)result.Objects.Single();

            Assert.Equal("1", batch.Id);
            // The written records come back ordered by personnel number, not in request order, and
            // the failed element is left out.
            Assert.Equal(new[] { "00001", "00003" }, batch.BatchList.Select(record => record.PersonnelNumber));
            // After that ordering, BatchList[1] is the record of 00003. Reading back its value 4.5
            // from the first element shows the returned id points at the stored record.
            Assert.Equal(4.5, Read<MonthRecord>("/month-records/" + batch.BatchList[1].Id).Single().Value);
            // The "[#2]" prefix is the element's one-based position in the request body, not its
            // place in the result list.
            Assert.Contains(result.Messages, message => message.Description == "[#2] Employee 00099 was not found.");
        }

        [Fact]
        public void Version2ListsTheSucceededAndFailedElementsByTheirIndex()
        {
            var response = (BatchResponse)Ok(Run("POST", Route("/calendar-records-batch"), CalendarRecords, "GenericBatchWrite")).Objects.Single();

            // The indices are sorted before comparing, so the test does not depend on the order of
            // Succeeded in the response.
            Assert.Equal(new[] { 1, 3 }, response.Succeeded.Select(element => element.Index).OrderBy(index => index));
            var failed = response.Failed.Single();
            Assert.Equal(2, failed.Index);
            Assert.Equal("Employee 00099 was not found.", failed.Reason.Message);
            var first = response.Succeeded.Single(element => element.Index == 1);
            // Reads the record back by the id in the response, to show that the id names the
            // calendar record that was written.
            Assert.Equal("00003", Read<CalendarRecord>("/employees/00003/calendar-records/" + first.Id).Single().PersonnelNumber);
        }

        [Fact]
        public void ABatchWithoutAnElementWrittenStops()
        {
            var body = "{\"BatchList\":[{\"PersonnelNumber\":\"00099\",\"MonthOfEmergence\":\"2026-06\",\"SalaryTypeId\":200,\"Value\":1}]}";

            // The only element fails, so instead of a partial result the run stops with an error.
            Fails(Run("POST", Route("/month-records-batch"), body, "GenericBatchWrite"), "No element of the batch could be written.");
        }
    }
}
