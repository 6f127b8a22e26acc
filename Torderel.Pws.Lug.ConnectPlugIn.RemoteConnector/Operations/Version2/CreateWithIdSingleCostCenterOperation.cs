/*
 * Declares the PUT endpoint that creates or updates one cost center under the ID given in the
 * route and returns it as a CostCenter. The class holds no state. It supplies only route metadata,
 * the result type and an ordered list of step names, in which three setup names shared by every
 * operation here come before CreateOrUpdateCostCenters.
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
    [OperationContract(OperationMethod.Put, "hr", "v2", "clients/{client-id}/cost-centers/{cost-center-id}")]
    [ApiVersion(2)]
    public sealed class CreateWithIdSingleCostCenterOperation : SingleResourceOperation
    {
        /// <summary>
        /// True, so an object of ExpectedResultType is written into the PUT response instead of an
        /// empty reply.
        /// </summary>
        public override bool ShouldWriteObjectOfExpectedTypeToResponse => true;

        public override Type ExpectedResultType => typeof(CostCenter);

        /// <summary>
        /// The names are yielded lazily in this fixed order, and only the last one is specific to
        /// cost centers.
        /// </summary>
        public override IEnumerable<string> GetProcessStepNames()
        {
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.SetInitialProductivityFromGuid";
            yield return "Torderel.Arbeitsplatz.IEO.ServiceBus.LueClient.ProductivityStep";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.ReadProductivities";
            yield return "Torderel.Pws.Lug.ConnectPlugIn.RemoteConnector.Steps.Version2.CreateOrUpdateSteps.CreateOrUpdateCostCenters";
        }
    }

}
