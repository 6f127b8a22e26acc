/*
 * Holds the state of one request: the meta tree, mode, API version, value dictionary, collected
 * results and the types to remove from the repository. The constructor creates a fresh CIEL main
 * service, a business object hierarchy and an extensions facade for each context. Messages are
 * passed on to the caller's callback.
 */
using System;
using System.Collections.Generic;
using Torderel.Connect.Contracts;
using Torderel.Connect.Contracts.Message;
using Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.MOFL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal sealed class RequestContext : RequestContextBase
    {
        private readonly Action<ProcessMessage> actionForMessageOutput;
        private readonly Date? referenceDate;

        public RequestContext(
            StimMetaGroup stimMetaTree,
            int apiVersion,
            RequestModes requestMode,
            Date? referenceDate,
            IEnumerable<CentralClient> centralClientsList,
            Action<ProcessMessage> actionForMessageOutput)
        {
            ApiVersion = apiVersion;
            RequestMode = requestMode;
            StimMetaTree = stimMetaTree;
            ContextGraph = new ContextGraph();
            CielMainService = CDLCIEL_MainService.CreateInstance();
            // The hierarchy and facade receive this context before referenceDate,
            // CentralClientList, the callback and ResultList are assigned, so they must not read
            // those members during construction.
            BusinessObjectHierarchy = new BusinessObjectHierarchy(this);
            ExtensionsFacade = new GenericExtensionsFacade(this);
            this.referenceDate = referenceDate;
            CentralClientList = centralClientsList;
            this.actionForMessageOutput = actionForMessageOutput;
            ResultList = new RequestResultList();
            TypesToRemoveFromRepository = new List<Type>();
        }

        public BusinessObjectHierarchy BusinessObjectHierarchy { get; }

        public CDLCIEL_MainService CielMainService { get; set; }

        public ContextGraph ContextGraph { get; }

        public StimMetaGroup StimMetaTree { get; }
        
        public RequestModes RequestMode { get; }

        public int ApiVersion { get; }

        /// <summary>
        /// Stays null until set; StandardAttribute.Set reads values from it.
        /// </summary>
        public ValueDictionary ValueDictionary { get; set; }

        public Date ReferenceDate
        {
            get
            {
                // A request without a reference date fails only when something actually reads it.
                if (referenceDate == null)
                {
                    throw new ConceptualException(GeneralConstants.Messages.ReferenceDateMissing);
                }

                return referenceDate.Value;
            }
        }

        public IEnumerable<CentralClient> CentralClientList { get; }

        public RequestResultList ResultList { get; }

        public ICollection<Type> TypesToRemoveFromRepository { get; }

        public void HandleMessage(ProcessMessage message)
        {
            // With no callback, messages are dropped.
            actionForMessageOutput?.Invoke(message);
        }

        public void GatherTypesToRemoveFromRepository()
        {
            // Adds the DataType of every hierarchy element; the collection is never cleared, so a
            // second call adds duplicates.
            for (int i = 0; i < BusinessObjectHierarchy.Count(); i++)
            {
                TypesToRemoveFromRepository.Add(BusinessObjectHierarchy.GetElementAt(i).DataType);
            }
        }
    }
}
