/*
 * Declares the PUT endpoint that creates or updates one cost unit under the ID given in the route.
 * It mirrors the cost center operation except for the route, the CostUnit result type and the
 * final step name. The object of ExpectedResultType is written back to the response.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Operations.Version2
{
    using System;
    using System.Collections.Generic;
    using Torderel.Connect.Contracts.Rest.Operations;
    using Torderel.Connect.Contracts.ServiceBus.Crosscut.Operations;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes;
    using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

    [CLSCompliant(false)]
    [OperationContract(OperationMethod.Put, "hr", "v2", "clients/{client-id}/cost-units/{cost-unit-id}")]
    [ApiVersion(2)]
    public sealed class CreateWithIdSingleCostUnitOperation : SingleResourceOperation
    {
        public override bool ShouldWriteObjectOfExpectedTypeToResponse => true;

        public override Type ExpectedResultType => typeof(CostUnit);

        /// <summary>
        /// Only the last name differs from the cost center operation, and the three setup names
        /// come first in the order used by every operation here.
        /// </summary>
        public override IEnumerable<string> GetProcessStepNames()
        {
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.SetInitialProductivityFromGuid";
            yield return "Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient.ProductivityStep";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.ReadProductivities";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.CreateOrUpdateSteps.CreateOrUpdateCostUnits";
        }
    }
}
