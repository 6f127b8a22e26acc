/*
 * Console start of the Connect host:
 *   ConnectHost METHOD ROUTE [BODY.json]                 runs the REST operation of the plug-in
 *   ConnectHost subject NAME METHOD ROUTE [BODY.json]    runs one business subject of the plug-in
 * e.g. ConnectHost GET "/hr/v2/clients/<client-guid>/accountable-employees?reference-date=2026-12-01".
 * It prints the result objects as JSON and then the process messages; the exit code is 1 when the
 * request was stopped.
 */
using System;
using System.IO;
using System.Linq;

namespace ConnectHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string subject = args.Length > 1 && args[0] == "subject" ? args[1] : null;
            if (subject != null)
            {
                args = args.Skip(2).ToArray();
            }

            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: ConnectHost [subject NAME] METHOD ROUTE [BODY.json]");
                return 2;
            }

            var result = Host.Run(args[0], args[1], args.Length > 2 ? File.ReadAllText(args[2]) : null, subject);
            Console.WriteLine(Json.Write(result.Objects));
            foreach (var message in result.Messages)
            {
                Console.WriteLine(message.Severity + ": " + message.Description);
            }

            return result.Stopped ? 1 : 0;
        }
    }
}
