/*
 * Stand-in for the framework's real-time tracing: a scope around one traced operation, named by
 * its op code and a text. It writes its start and its end with the time taken to the trace
 * listeners of System.Diagnostics, and Done marks the operation as finished without a fault.
 */
using System;
using System.Diagnostics;

namespace Torderel.Framework.Diagnostics.RealTimeTracing
{
    public sealed class TraceScope : IDisposable
    {
        private readonly int opCode;

        private readonly string text;

        private readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public TraceScope(int opCode, string text)
        {
            this.opCode = opCode;
            this.text = text;
            Trace.WriteLine(string.Format("RTT {0} begin {1}", opCode, text));
        }

        public void Done()
        {
            Trace.WriteLine(string.Format("RTT {0} done {1} ({2} ms)", this.opCode, this.text, this.stopwatch.ElapsedMilliseconds));
        }

        public void Dispose()
        {
            Trace.WriteLine(string.Format("RTT {0} end {1} ({2} ms)", this.opCode, this.text, this.stopwatch.ElapsedMilliseconds));
        }
    }
}
