/*
 * Reads the accountable employees of the route's client, all of them or the one the route names,
 * through the plug-in's GenericRead.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.ReadSteps
{
    using System;
    using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;

    [BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.ReadSteps.ReadAccountableEmployees"), CLSCompliant(false)]
    public sealed class ReadAccountableEmployees : RemoteBusinessSubjectStep
    {
        public ReadAccountableEmployees()
            : base("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.GenericRead")
        {
        }
    }
}
