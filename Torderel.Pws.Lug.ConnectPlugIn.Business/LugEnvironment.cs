/*
 * The payroll engine session of the plug-in. It attaches request threads to the engine and lets
 * one call at a time into it, opens and closes the data paths, names the active one, hands the
 * engine's messages on as process messages and gives the STIM metadata. It also keeps what every
 * request shares: the generic-extensions collection (built once), the preferred data paths (read
 * once from PreferredDataPaths.xml in the application folder) and the field-info provider.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Torderel.Connect.Contracts.Message;
using Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions;
using Torderel.Pws.Lug.Wrap;
using Torderel.Pws.Lug.Wrap.MOFL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal static class LugEnvironment
    {
        public const string PreferredDataPathsFileName = "PreferredDataPaths.xml";

        private static readonly SemaphoreSlim CallGate = new SemaphoreSlim(1, 1);

        private static readonly Lazy<GenericExtensionsCollection> GenericExtensions = new Lazy<GenericExtensionsCollection>(() => new GenericExtensionsCollection());

        private static readonly Lazy<PreferredDataPaths> Preferred = new Lazy<PreferredDataPaths>(() =>
        {
            var preferredDataPaths = new PreferredDataPaths();
            preferredDataPaths.ReadFromXmlFile(Path.Combine(AppContext.BaseDirectory, PreferredDataPathsFileName));
            return preferredDataPaths;
        });

        public static StimMetaGroup StimMetadata => LugEngine.Metadata;

        public static PreferredDataPaths PreferredDataPaths => Preferred.Value;

        public static LugFieldInfoProvider LugFieldInfoProvider { get; } = new LugFieldInfoProvider();

        public static GenericExtensionsCollection CreateOrReuseGenericExtensionsCollection() => GenericExtensions.Value;

        public static void InitializeThread() => LugEngine.InitThread();

        public static void ShutdownThread() => LugEngine.ExitThread();

        /// <summary>Blocks until the call before has finished; the engine serves one call at a time.</summary>
        public static void WaitForPendingCalls() => CallGate.Wait();

        public static void FinishCurrentCall() => CallGate.Release();

        public static string RetrieveActiveDataPath() => LugEngine.ActiveDataPath;

        public static void OpenDataPath(string dataPath) => LugEngine.OpenDataPath(dataPath);

        public static bool TryOpenDataPath(string dataPath, out string errorMessage)
        {
            try
            {
                LugEngine.OpenDataPath(dataPath);
                errorMessage = null;
                return true;
            }
            catch (NativeLugException e)
            {
                errorMessage = e.ErrorText;
                return false;
            }
        }

        public static void CloseDataPath() => LugEngine.CloseDataPath();

        /// <summary>Moves the engine's messages into target, each passed through onCreateMessage, which may drop it by returning null.</summary>
        public static void ExtractMessagesFromMessageList(ICollection<ProcessMessage> target, Func<ProcessMessage, ProcessMessage> onCreateMessage)
        {
            foreach (var engineMessage in LugEngine.ExtractMessages())
            {
                var processMessage = onCreateMessage(new ProcessMessage
                {
                    Id = "Engine",
                    Severity = engineMessage.IsError ? Severity.Error : Severity.Info,
                    Description = engineMessage.Text
                });
                if (processMessage != null)
                {
                    target.Add(processMessage);
                }
            }
        }
    }
}
