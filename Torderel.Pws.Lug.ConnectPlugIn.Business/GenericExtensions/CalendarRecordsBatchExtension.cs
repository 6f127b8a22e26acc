/*
 * Prepares calendar record batches. The list is ordered by personnel number before processing, and
 * each element's personnel number is handed to ResetEmployeeObjectOnNewPersonnelNumber of the base
 * class just before that element is processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class CalendarRecordsBatchExtension : BatchReuseClientEmployeeExtension
    {
        /// <summary>
        /// Gets the type of the business object.
        /// </summary>
        /// <value>The type of the business object.</value>
        public override Type BusinessObjectType
        {
            get { return typeof(CalendarRecordsBatch); }
        }

        public override IEnumerable<Tuple<ServiceBusObject, int>> SortBatchList(BatchRequestContext batchRequestContext, IEnumerable<Tuple<ServiceBusObject, int>> indexedList)
        {
            // OrderBy is stable, so records with the same personnel number keep their input order.
            // An element that is not a CalendarRecord gets a null key, which the default comparer
            // sorts first.
            return indexedList
                .OrderBy(item => (item.Item1 as CalendarRecord)?.PersonnelNumber);
        }

        public override void BeforeProcessBatchListElement(BatchRequestContext batchRequestContext, ServiceBusObject batchListElement)
        {
            var calendarRecord = batchListElement as CalendarRecord;
            if (calendarRecord != null)
            {
                ResetEmployeeObjectOnNewPersonnelNumber(batchRequestContext, calendarRecord.PersonnelNumber);
            }
        }
    }
}
