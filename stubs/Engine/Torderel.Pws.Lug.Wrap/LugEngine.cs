/*
 * Stand-in for the payroll engine: the engine session of a process. It holds the STIM metadata,
 * the data path that is open (one at a time), the message list of each thread and the change
 * source of master-data changes. The active data path is the one last opened, at first the
 * folder named by the environment variable TORDEREL_LUG_DATAPATH.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torderel.Pws.Lug.Wrap.MOFL;

namespace Torderel.Pws.Lug.Wrap
{
    public static class LugEngine
    {
        private static readonly Lazy<StimModel> LazyModel = new Lazy<StimModel>(StimModel.Load);

        [ThreadStatic]
        private static List<LugMessage> messages;

        [ThreadStatic]
        private static int threadUsers;

        private static DataStore store;

        public static StimMetaGroup Metadata => Model.Root;

        public static string ActiveDataPath { get; private set; } = Environment.GetEnvironmentVariable("TORDEREL_LUG_DATAPATH");

        internal static StimModel Model => LazyModel.Value;

        internal static DataStore OpenStore => store;

        internal static DataStore Store => store ?? throw new NativeLugException("No data path", "No data path is open.", nameof(Store), nameof(LugEngine));

        internal static string ChangeSource { get; set; }

        /// <summary>Attaches the calling thread to the engine; its message list starts empty.</summary>
        public static void InitThread()
        {
            if (threadUsers++ == 0)
            {
                messages = null;
            }
        }

        public static void ExitThread()
        {
            if (threadUsers == 0)
            {
                throw new NativeLugException("Thread not attached", "ExitThread without InitThread.", nameof(ExitThread), nameof(LugEngine));
            }
            if (--threadUsers == 0)
            {
                messages = null;
            }
        }

        /// <summary>Opens the data path, closing the one open before; throws when the folder holds no data file.</summary>
        public static void OpenDataPath(string path)
        {
            CloseDataPath();
            store = DataStore.Load(path);
            ActiveDataPath = path;
        }

        /// <summary>Closes the data path; what no transaction has committed is dropped.</summary>
        public static void CloseDataPath()
        {
            store?.Rollback();
            store = null;
        }

        /// <summary>Takes the messages the engine wrote for the calling thread since the last call.</summary>
        public static IList<LugMessage> ExtractMessages()
        {
            var result = messages ?? new List<LugMessage>();
            messages = null;
            return result;
        }

        internal static void Report(bool isError, string text)
        {
            (messages ?? (messages = new List<LugMessage>())).Add(new LugMessage(isError, text));
        }
    }

    public sealed class LugMessage
    {
        internal LugMessage(bool isError, string text)
        {
            IsError = isError;
            Text = text;
        }

        public bool IsError { get; }

        public string Text { get; }
    }

    /// <summary>A failure inside the engine.</summary>
    public sealed class NativeLugException : Exception
    {
        internal NativeLugException(string reason, string errorText, string method, string sourceClass)
            : base(errorText)
        {
            Reason = reason;
            ErrorText = errorText;
            Method = method;
            SourceClass = sourceClass;
            ErrorDate = DateTime.Now;
            SourceFile = sourceClass + ".cs";
        }

        public string Reason { get; }

        public DateTime ErrorDate { get; }

        public string ErrorText { get; }

        public string Method { get; }

        public string SourceClass { get; }

        public string SourceFile { get; }
    }

    /// <summary>
    /// A scope for engine wrappers: the pers-agg handles bound while it is the innermost scope of
    /// the thread are released when it is disposed, and then its action runs.
    /// </summary>
    public sealed class WrapperLifetimeManager : IDisposable
    {
        [ThreadStatic]
        private static List<WrapperLifetimeManager> scopes;

        private readonly Action onDispose;
        private readonly List<CIEL.CDLCIEL_HandleAggHandle> handles = new List<CIEL.CDLCIEL_HandleAggHandle>();

        public WrapperLifetimeManager()
            : this(null)
        {
        }

        public WrapperLifetimeManager(Action onDispose)
        {
            this.onDispose = onDispose;
            (scopes ?? (scopes = new List<WrapperLifetimeManager>())).Add(this);
        }

        internal static void Register(CIEL.CDLCIEL_HandleAggHandle handle)
        {
            scopes?.LastOrDefault()?.handles.Add(handle);
        }

        public void Dispose()
        {
            if (scopes == null || !scopes.Remove(this))
            {
                return;
            }
            foreach (var handle in handles)
            {
                handle.Release();
            }
            handles.Clear();
            onDispose?.Invoke();
        }
    }
}
