using System.Collections.Generic;
using System.Linq;
using ConnectHost;

namespace ConnectPlugIn.Tests
{
    /// <summary>
    /// Routes and runs of the business subjects of 001 through the host's subject form.
    /// </summary>
    public abstract class JobTestBase : HostTestBase
    {
        /// <summary>The route of a resource below a client, with the reference date as query when one is given.</summary>
        protected static string Route(string path, string referenceDate = "2026-06-01", string client = Client1, string version = "v2")
        {
            return "/hr/" + version + "/clients/" + client + path + (referenceDate == null ? string.Empty : "?reference-date=" + referenceDate);
        }

        /// <summary>Runs GenericRead and gives the objects read, cast to T.</summary>
        protected static List<T> Read<T>(string path, string referenceDate = "2026-06-01", string client = Client1)
        {
            return Ok(Run("GET", Route(path, referenceDate, client), subject: "GenericRead")).Objects.Cast<T>().ToList();
        }

        /// <summary>Runs a writing subject (GenericWrite unless named) with the body.</summary>
        protected static HostResult Write(string method, string path, string body, string subject = "GenericWrite", string referenceDate = "2026-06-01")
        {
            return Run(method, Route(path, referenceDate), body, subject);
        }
    }
}
