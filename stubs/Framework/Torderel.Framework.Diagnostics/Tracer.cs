/*
 * Stand-in for the framework's tracer: writes method entries and exits, their return values and
 * messages to the trace listeners of System.Diagnostics. The switch "Torderel.Tracer" (default
 * Information) decides which levels are written; a topic only labels the line.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;

namespace Torderel.Framework.Diagnostics
{
    /// <summary>
    /// TraceMethod, when its level passes the switch (Verbose needs the switch at Verbose, while
    /// the default Info passes only Information), writes an enter line naming the caller two frames
    /// up, its arguments and the instance's hash code, and returns a MethodTrace; otherwise it
    /// returns null, which SetMethodReturnValue tolerates. Disposing the MethodTrace writes the
    /// leave line with any stored return value.
    /// </summary>
    public static class Tracer
    {
        private static readonly TraceSwitch Switch = new TraceSwitch("Torderel.Tracer", "Framework tracing", "Info");

        public static bool ShouldTrace()
        {
            return ShouldTrace(Level.Verbose, null);
        }

        public static bool ShouldTrace(Level level, string topic)
        {
            return (int)Switch.Level >= (int)level;
        }

        public static void Verbose(string format, params object[] args)
        {
            Write(Level.Verbose, null, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void Verbose(string topic, string message)
        {
            Write(Level.Verbose, topic, message);
        }

        public static void Information(string topic, string message)
        {
            Write(Level.Information, topic, message);
        }

        public static MethodTrace TraceMethod(params object[] args)
        {
            return Begin(Level.Verbose, null, null, null, args);
        }

        public static MethodTrace TraceMethod(Level level, string topic, object instance, params object[] args)
        {
            return Begin(level, topic, null, instance, args);
        }

        public static MethodTrace TraceMethod(Level level, string topic, string prefix, object instance, params object[] args)
        {
            return Begin(level, topic, prefix, instance, args);
        }

        public static void SetMethodReturnValue(MethodTrace methodTrace, object value)
        {
            if (methodTrace != null)
            {
                methodTrace.ReturnValue = value;
            }
        }

        private static MethodTrace Begin(Level level, string topic, string prefix, object instance, object[] args)
        {
            if (!ShouldTrace(level, topic))
            {
                return null;
            }

            var method = new StackFrame(2).GetMethod();
            var name = (prefix == null ? string.Empty : "[" + prefix + "] ") + (method == null ? "?" : method.DeclaringType?.Name + "." + method.Name);
            var arguments = string.Join(", ", (args ?? new object[0]).Select(a => a ?? "null"));
            Write(level, topic, "enter " + name + "(" + arguments + ")" + (instance == null ? string.Empty : " on #" + instance.GetHashCode()));
            return new MethodTrace(level, topic, name);
        }

        private static void Write(Level level, string topic, string message)
        {
            if (ShouldTrace(level, topic))
            {
                Trace.WriteLine(message, topic == null ? level.ToString() : level + " " + topic);
            }
        }

        /// <summary>
        /// Written as the method's exit, with the return value set on it, when it is disposed.
        /// </summary>
        public sealed class MethodTrace : IDisposable
        {
            private readonly Level level;
            private readonly string topic;
            private readonly string name;

            internal MethodTrace(Level level, string topic, string name)
            {
                this.level = level;
                this.topic = topic;
                this.name = name;
            }

            internal object ReturnValue { get; set; }

            public void Dispose()
            {
                Write(this.level, this.topic, "leave " + this.name + (this.ReturnValue == null ? string.Empty : " = " + this.ReturnValue));
            }
        }
    }
}
