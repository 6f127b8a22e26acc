/*
 * Declares two GET endpoints for accountable employees under a client: one lists them all and one
 * reads a single employee by ID, and both return AccountableEmployee. Their step lists are
 * identical and end in ReadAccountableEmployees. The list-versus-single difference therefore comes
 * only from the base class and the ID placeholder in the route. Neither class overrides
 * ShouldWriteObjectOfExpectedTypeToResponse, so both keep the base class behaviour for it.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Operations.Version2
{
    using System;
    using System.Collections.Generic;
    using Torderel.Connect.Contracts.Rest.Operations;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2;

    [CLSCompliant(false)]
    [OperationContract(OperationMethod.Get, "hr", "v2", "clients/{client-id}/accountable-employees")]
    [ApiVersion(2)]
    public sealed class ReadAccountableEmployeeListOperation : ListResourceOperation
    {
        /// <summary>
        /// Names the same item type, AccountableEmployee, that the single read uses.
        /// </summary>
        public override Type ExpectedResultType => typeof(AccountableEmployee);

        public override IEnumerable<string> GetProcessStepNames()
        {
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.SetInitialProductivityFromGuid";
            yield return "Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient.ProductivityStep";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.ReadProductivities";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.ReadSteps.ReadAccountableEmployees";
        }
    }

    [CLSCompliant(false)]
    [OperationContract(OperationMethod.Get, "hr", "v2", "clients/{client-id}/accountable-employees/{accountable-employee-id}")]
    [ApiVersion(2)]
    public sealed class ReadSingleAccountableEmployeeOperation : SingleResourceOperation
    {
        public override Type ExpectedResultType => typeof(AccountableEmployee);

        /// <summary>
        /// These are the same four names in the same order as the list operation, so changing one
        /// list without the other makes the two reads diverge.
        /// </summary>
        public override IEnumerable<string> GetProcessStepNames()
        {
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.SetInitialProductivityFromGuid";
            yield return "Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient.ProductivityStep";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.ReadProductivities";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.ReadSteps.ReadAccountableEmployees";
        }
    }
}
