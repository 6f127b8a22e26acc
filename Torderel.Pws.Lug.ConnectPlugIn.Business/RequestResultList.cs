/*
 * Collects result objects in the order they are added. While an indexer is set, it also records
 * each added object's Id under the index the indexer returns at that moment, so the Id can later
 * be found by index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torderel.Connect.Contracts;
using Torderel.Framework.ServiceBus;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal class RequestResultList : IEnumerable<Torderel.Connect.Contracts.ServiceBusObject>
    {
        private readonly IList<Torderel.Connect.Contracts.ServiceBusObject> resultList;
        private readonly IDictionary<int, string> idsByIndex;
        private Func<int> resultObjectIndexer;

        public RequestResultList()
        {
            resultList = new List<Torderel.Connect.Contracts.ServiceBusObject>();
            idsByIndex = new Dictionary<int, string>();
        }

        public IEnumerator<Torderel.Connect.Contracts.ServiceBusObject> GetEnumerator()
        {
            return resultList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(Torderel.Connect.Contracts.ServiceBusObject resultObject)
        {
            if (resultObject == null)
            {
                // Null results are ignored and consume no index.
                return;
            }

            resultList.Add(resultObject);

            if (resultObjectIndexer != null)
            {
                // The indexer is called once per added object; if it returns the same index twice,
                // the later Id replaces the earlier one.
                var index = resultObjectIndexer();
                idsByIndex[index] = resultObject.Id;
            }
        }

        public void SetIndexer(Func<int> indexer)
        {
            // Objects added before this call get no index entry; passing null stops the recording.
            resultObjectIndexer = indexer;
        }

        public string GetIdOfResultObjectByIndex(int index)
        {
            string result;

            if (!idsByIndex.TryGetValue(index, out result))
            {
                // Null means no Id was recorded for that index.
                return null;
            }

            return result;
        }

        public int Count => resultList.Count;
    }
}
