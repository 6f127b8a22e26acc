/*
 * Reports an error of a step as a process message of the operation and stops the request, as the
 * business subjects of the plug-in do.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps
{
    using Torderel.Connect.Contracts.Message;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut;

    internal static class StepMessages
    {
        internal static void Stop(TorderelConnectBusinessSubject step, string description)
        {
            step.TorderelConnectOperationResult.ProcessMessages.Add(new ProcessMessage { Severity = Severity.Error, Description = description });
            step.Repository.GetSingularContent<Request>().SetStopped(description);
        }
    }
}
