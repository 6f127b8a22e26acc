/*
 * Applies the calendar record handling to batches of MonthRecord elements. The batch is ordered by
 * personnel number, and each element's number goes to ResetEmployeeObjectOnNewPersonnelNumber of
 * the base class before that element is processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class MonthRecordsBatchExtension : BatchReuseClientEmployeeExtension
    {
        /// <summary>
        /// Gets the type of the business object.
        /// </summary>
        /// <value>The type of the business object.</value>
        public override Type BusinessObjectType
        {
            get { return typeof(MonthRecordsBatch); }
        }

        public override IEnumerable<Tuple<ServiceBusObject, int>> SortBatchList(BatchRequestContext batchRequestContext, IEnumerable<Tuple<ServiceBusObject, int>> indexedList)
        {
            // The stable OrderBy keeps input order within one personnel number. Elements that are
            // not MonthRecords get a null key and come first.
            return indexedList
                .OrderBy(item => (item.Item1 as MonthRecord)?.PersonnelNumber);
        }

        public override void BeforeProcessBatchListElement(BatchRequestContext batchRequestContext, ServiceBusObject batchListElement)
        {
            var monthRecord = batchListElement as MonthRecord;
            if (monthRecord != null)
            {
                ResetEmployeeObjectOnNewPersonnelNumber(batchRequestContext, monthRecord.PersonnelNumber);
            }
        }
    }
}
