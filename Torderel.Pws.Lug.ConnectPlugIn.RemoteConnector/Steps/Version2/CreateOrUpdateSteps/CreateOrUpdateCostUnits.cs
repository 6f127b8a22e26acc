/*
 * Creates the cost unit that the route names, or updates it where it exists, through the plug-in's
 * GenericWriteAllowCreate.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.CreateOrUpdateSteps
{
    using System;
    using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;

    [BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.CreateOrUpdateSteps.CreateOrUpdateCostUnits"), CLSCompliant(false)]
    public sealed class CreateOrUpdateCostUnits : RemoteBusinessSubjectStep
    {
        public CreateOrUpdateCostUnits()
            : base("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessSubjects.GenericWriteAllowCreate")
        {
        }
    }
}
