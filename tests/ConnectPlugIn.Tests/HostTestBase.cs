/*
 * Base for the host tests. Each test instance gets its own temporary data directory, seeded from
 * the sample data file. The constructor rewrites the settings file beside the test binaries so
 * that both sample clients point at that directory, with different client numbers. Run prefixes a
 * short subject name with the subjects namespace, and Ok and Fails assert on the run's stopped
 * flag and its messages. Parallel execution is disabled for the assembly because every test
 * rewrites the same settings file.
 */
using System;
using System.IO;
using System.Linq;
using ConnectHost;
using Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient;
using Torderel.Connect.Contracts.Message;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// Runs requests through the Connect host on a fresh copy of the sample data path, to which the
    /// workplace's settings point both sample clients.
    /// </summary>
    public abstract class HostTestBase : IDisposable
    {
        protected const string Client1 = "6f1c2a40-5b7e-4c3d-9a8e-1d2b3c4d5e01";

        protected const string Client2 = "6f1c2a40-5b7e-4c3d-9a8e-1d2b3c4d5e02";

        protected const string Subjects = "Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.";

        /// <summary>
        /// A new GUID per instance keeps test directories apart; xUnit creates one instance per
        /// test, and Dispose deletes the directory again.
        /// </summary>
        private readonly string dataPath = Path.Combine(Path.GetTempPath(), "connect-tests-" + Guid.NewGuid().ToString("N"));

        protected HostTestBase()
        {
            Directory.CreateDirectory(this.dataPath);
            // Tests write to this copy, so the sample file in the output folder stays unchanged
            // for the next test.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "SampleDataPath", "lugdata.json"), Path.Combine(this.dataPath, "lugdata.json"));
            File.WriteAllText(
                Path.Combine(AppContext.BaseDirectory, ProductivityStep.SettingsFileName),
                "<productivities><productivity id=\"" + Client1 + "\" dataPath=\"" + this.dataPath + "\" consultantNumber=\"4711\" clientNumber=\"1\" />"
                + "<productivity id=\"" + Client2 + "\" dataPath=\"" + this.dataPath + "\" consultantNumber=\"4711\" clientNumber=\"2\" /></productivities>");
        }

        public void Dispose()
        {
            Directory.Delete(this.dataPath, true);
        }

        protected static HostResult Run(string method, string route, string body = null, string subject = null)
        {
            // A null subject is passed on as null rather than as the bare namespace prefix.
            return Host.Run(method, route, body, subject == null ? null : Subjects + subject);
        }

        /// <summary>The request ran without an error message.</summary>
        protected static HostResult Ok(HostResult result)
        {
            // The joined message descriptions become the assertion text, so a failing Ok shows why
            // the run stopped.
            Assert.False(result.Stopped, string.Join("; ", result.Messages.Select(message => message.Description)));
            return result;
        }

        /// <summary>The request stopped with an error message that contains the text.</summary>
        protected static void Fails(HostResult result, string text)
        {
            Assert.True(result.Stopped);
            // Description.Contains matches a substring, so a test may give only part of the
            // expected message; only messages of Error severity count.
            Assert.Contains(result.Messages, message => message.Severity == Severity.Error && message.Description.Contains(text));
        }
    }
}
