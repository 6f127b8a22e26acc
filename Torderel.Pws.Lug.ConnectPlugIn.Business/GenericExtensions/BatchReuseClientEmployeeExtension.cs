/*
 * Lets consecutive batch entries share one client object and one employee object, kept in slots 0
 * and 1 of ReusableBusinessObjects. Before an entry's hierarchy is built, any stored elements
 * replace that entry's client and employee. Afterwards, the entry's elements are stored for the
 * next entry. An exception clears both slots, so objects from a failed entry are never reused.
 * Subclasses clear the employee slot when the personnel number changes.
 */
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal abstract class BatchReuseClientEmployeeExtension : BusinessObjectExtensionBase
    {
        private const int ClientObjectIndex = 0;
        private const int EmployeeObjectIndex = 1;

        public override void OnBatchListElementException(BatchRequestContext batchRequestContext, Torderel.Connect.Contracts.ServiceBusObject batchListElement, LugException exception)
        {
            // Both slots are cleared so that the next entry builds fresh objects.
            batchRequestContext.ReusableBusinessObjects[ClientObjectIndex] = null;
            batchRequestContext.ReusableBusinessObjects[EmployeeObjectIndex] = null;
        }

        public override void BeforeBuildUpPrimaryBusinessHierarchyForBatchListElement(BatchRequestContext batchRequestContext, RequestContext batchListElementRequestContext)
        {
            // An empty slot leaves the entry to build its own client.
            if (batchRequestContext.ReusableBusinessObjects[ClientObjectIndex] != null)
            {
                batchListElementRequestContext.BusinessObjectHierarchy.ReplaceElementByType(typeof(Client), batchRequestContext.ReusableBusinessObjects[ClientObjectIndex]);
            }

            if (batchRequestContext.ReusableBusinessObjects[EmployeeObjectIndex] != null)
            {
                batchListElementRequestContext.BusinessObjectHierarchy.ReplaceElementByType(typeof(Employee), batchRequestContext.ReusableBusinessObjects[EmployeeObjectIndex]);
            }
        }

        public override void AfterBuildUpPrimaryBusinessHierarchyForBatchListElement(BatchRequestContext batchRequestContext, RequestContext batchListElementRequestContext)
        {
            // Stores whatever this entry ended up with, including newly built objects, for the
            // next entry.
            batchRequestContext.ReusableBusinessObjects[ClientObjectIndex] = batchListElementRequestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
            batchRequestContext.ReusableBusinessObjects[EmployeeObjectIndex] = batchListElementRequestContext.BusinessObjectHierarchy.GetElementByType(typeof(Employee));
        }

        protected static void ResetEmployeeObjectOnNewPersonnelNumber(BatchRequestContext batchRequestContext, string personnelNumber)
        {
            // A different personnel number, for example "100" after a stored "200", clears only
            // the employee and keeps the client; an empty slot yields null for the comparison.
            if (personnelNumber != batchRequestContext.ReusableBusinessObjects[EmployeeObjectIndex]?.FilterId)
            {
                batchRequestContext.ReusableBusinessObjects[EmployeeObjectIndex] = null;
            }
        }
    }
}
