/*
 * Turns the request's context graph into an ordered list of hierarchy elements and prepares each
 * element in separate passes. InitPrimaryBusinessObjectHierarchy rebuilds the list from the
 * context graph. BuildUpPrimaryBusinessObjectHierarchy then fills in meta pers aggs, filters and
 * pers agg handles. CreateSubBusinessHierarchyObjectLists rebuilds each element's sub elements and
 * prepares them the same way. The calls are meant to run in that order; GetHierarchyElementByName,
 * for example, reads MetaPersAgg on every element it visits. Index 0 is the parent end of the
 * handle chain, and the last index holds the rest resource element.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// Represents business object modelling based upon TORDERELConnect context graph.
    /// </summary>
    internal sealed class BusinessObjectHierarchy : IEnumerable<BusinessObjectHierarchyElement>
    {
        /// <summary>
        /// The object hierarchy
        /// </summary>
        private readonly List<BusinessObjectHierarchyElement> objectHierarchy;

        /// <summary>
        /// The request context of the PWS request.
        /// </summary>
        private readonly RequestContext requestContext;

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessObjectHierarchy"/> class.
        /// </summary>
        /// <param name="requestContext">The current request context.</param>
        public BusinessObjectHierarchy(RequestContext requestContext)
        {
            // Every later pass uses this context. Its ContextGraph feeds the list, its
            // StimMetaTree feeds the meta pers aggs, and the context itself is passed to the
            // filters and handles.
            this.requestContext = requestContext;
            this.objectHierarchy = new List<BusinessObjectHierarchyElement>();
        }
        #region Public methods

        /// <summary>
        /// Pushes the front element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <exception cref="ArgumentNullException"><c>element</c> is <c>null</c>.</exception>
        private void PushFrontElement(BusinessObjectHierarchyElement element)
        {
            // A null element is rejected with ArgumentNullException before anything is inserted,
            // so the list stays unchanged.
            if (element == null)
            {
                throw new ArgumentNullException("element", "Business Object Hierarchy Element was null");
            }
            // Inserting at index 0 reverses the order. Graph elements enumerated as A, B, C end up
            // as C, B, A, so the first graph element becomes the last list entry.
            this.objectHierarchy.Insert(0, element);
        }

        /// <summary>
        /// Returns the hierarchy element a specified position.
        /// </summary>
        /// <param name="pos">The position.</param>
        /// <returns>BusinessObjectHierarchyElement.</returns>
        public BusinessObjectHierarchyElement GetElementAt(int pos)
        {
            // An out-of-range position returns null instead of throwing. On an empty list every
            // position is out of range.
            if (pos < 0 || pos >= this.objectHierarchy.Count)
            {
                return null;
            }

            return this.objectHierarchy[pos];
        }
        /// <summary>
        /// Gets the element by type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>The Element.</returns>
        public BusinessObjectHierarchyElement GetElementByType(Type type)
        {
            // Returns the first element whose DataType equals the given type, or null when none
            // matches.
            return this.objectHierarchy.Find(a => a.DataType == type);
        }

        /// <summary>
        /// Gets the hierarchy element by persistent aggregate name.
        /// </summary>
        /// <param name="persAggName">Name of the pers agg.</param>
        /// <returns>BusinessObjectHierarchyElement.</returns>
        /// <exception cref="ConceptualException">PersAgg not found.</exception>
        public BusinessObjectHierarchyElement GetHierarchyElementByName(string persAggName)
        {
            // The search goes only one level deep. Each top-level element is checked before its
            // own sub elements. The comparison is ordinal, so case must match exactly. Every
            // visited element must already have a MetaPersAgg.
            foreach (BusinessObjectHierarchyElement element in this.objectHierarchy)
            {
                if (String.CompareOrdinal(element.MetaPersAgg.Name, persAggName) == 0)
                {
                    return element;
                }
                foreach (BusinessObjectHierarchyElement subelement in element.SubBusinessObjectList)
                {
                    if (String.CompareOrdinal(subelement.MetaPersAgg.Name, persAggName) == 0)
                    {
                        return subelement;
                    }
                }
            }

            // Reached only when no top-level element and no sub element carries the name.
            throw new ConceptualException(GeneralConstants.Messages.PersAggNotFound(persAggName));
        }

        /// <summary>
        /// Counts this instance.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int Count()
        {
            return this.objectHierarchy.Count;
        }

        /// <summary>
        /// Gets <see cref="BusinessObjectHierarchyElement"/> of the rest resource.
        /// </summary>
        public BusinessObjectHierarchyElement GetRestResourceElement()
        {
            // Because of the front insertion, the last entry comes from the first element of the
            // context graph. On an empty list the index is -1, and List throws
            // ArgumentOutOfRangeException.
            return this.objectHierarchy[this.objectHierarchy.Count - 1];
        }
        #endregion

        #region Methods that operate on primary business hierarchy map

        /// <summary>
        /// Adds the metapersagg.
        /// </summary>
        /// <param name="contextGraphElement">The context graph element.</param>
        private void AddNewHierarchyElement(ContextGraphElement contextGraphElement)
        {
            // The element takes its type and filter id from the graph element and shares this
            // hierarchy's request context.
            BusinessObjectHierarchyElement element = new BusinessObjectHierarchyElement(
                contextGraphElement.DataType,
                this.requestContext,
                contextGraphElement.FilterId);
            this.PushFrontElement(element);
        }

        /// <summary>
        /// Initializes the primary business object hierarchy.
        /// </summary>
        public void InitPrimaryBusinessObjectHierarchy()
        {
            // Clearing first makes the call repeatable: the list is rebuilt from scratch instead
            // of growing with each call.
            this.objectHierarchy.Clear();
            this.AddAllBusinessHierarchyElements();
        }

        /// <summary>
        /// Builds up the primary business object hierarchy.
        /// </summary>
        public void BuildUpPrimaryBusinessObjectHierarchy()
        {
            // Each pass skips elements whose part is already set. A repeated call therefore only
            // fills gaps and keeps existing meta pers aggs, filters and handles.
            this.CreateMetaPersAggsForHierarchy();
            this.CreateFiltersForHierarchy();
            this.CreatePersAggHandlesForHierarchy();
        }

        /// <summary>
        /// Creates the sub business hierarchy object lists.
        /// </summary>
        public void CreateSubBusinessHierarchyObjectLists()
        {
            // AddAllSubBusinessHierarchyElements runs first, so the meta pers agg, filter and
            // handle passes work on freshly rebuilt sub lists.
            this.AddAllSubBusinessHierarchyElements();
            this.CreateSubMetaPersAggsForHierarchy();
            this.CreateSubPersAggFiltersForHierarchy();
            this.CreateSubPersAggHandlesForHierarchy();
        }

        /// <summary>
        /// Reading hierarchy from context graph.
        /// </summary>
        private void AddAllBusinessHierarchyElements()
        {
            foreach (ContextGraphElement graphElement in this.requestContext.ContextGraph)
            {
                // Each graph element goes to the front of the list, which produces the reversed
                // order.
                this.AddNewHierarchyElement(graphElement);
            }
        }

        /// <summary>
        /// Creates the meta pers aggs for the current hierarchy
        /// </summary>
        private void CreateMetaPersAggsForHierarchy()
        {
            // Walking from the last index down to 0 visits the elements in context graph order.
            for (int i = this.objectHierarchy.Count - 1; i >= 0; i--)
            {
                if (this.objectHierarchy[i].MetaPersAgg == null)
                {
                    this.objectHierarchy[i].CreateMetaPersAggAndValidateFilter(this.requestContext.StimMetaTree);
                }
            }
        }

        /// <summary>
        /// Creates the filters.
        /// </summary>
        private void CreateFiltersForHierarchy()
        {
            for (int i = this.objectHierarchy.Count - 1; i >= 0; i--)
            {
                if (this.objectHierarchy[i].Filter == null)
                {
                    this.objectHierarchy[i].CreateFilter(this.requestContext);
                }
            }
        }

        /// <summary>
        /// Creates the persagghandles for the current hierarchy
        /// </summary>
        private void CreatePersAggHandlesForHierarchy()
        {
            // Handles are chained in ascending index order. Index 0 gets a null parent, and each
            // later element gets the handle of the element before it. Only the last element, the
            // rest resource, is flagged true. With three elements, index 1 gets the handle of
            // index 0, and index 2 gets the handle of index 1 plus the flag.
            CDLCIEL_HandleAggHandle parentHandleAgg = null;
            for (int i = 0; i < this.objectHierarchy.Count; i++)
            {
                if (this.objectHierarchy[i].PersAggHandle == null)
                {
                    this.objectHierarchy[i].CreatePersAggHandle(
                        parentHandleAgg,
                        this.requestContext,
                        i == this.objectHierarchy.Count - 1);
                }

                // The parent is also taken from elements whose handle already existed, so a partly
                // built chain stays linked.
                parentHandleAgg = this.objectHierarchy[i].PersAggHandle;
            }
        }
        #endregion

        #region Methods that operate on sub business hierarchy element list
        /// <summary>
        /// Adds all sub business hierarchy elements.
        /// </summary>
        private void AddAllSubBusinessHierarchyElements()
        {
            foreach (BusinessObjectHierarchyElement element in this.objectHierarchy)
            {
                // Each sub list is cleared before it is refilled, so repeated calls do not
                // duplicate sub elements.
                element.SubBusinessObjectList.Clear();
                element.AddAllSubBusinessHierarchyElements();
            }
        }

        /// <summary>
        /// Creates the sub meta pers aggs for the current hierarchy
        /// </summary>
        private void CreateSubMetaPersAggsForHierarchy()
        {
            // This loop and the two sub passes after it run in descending index order and call
            // every element, without checking what it already holds.
            for (int i = this.objectHierarchy.Count - 1; i >= 0; i--)
            {
                this.objectHierarchy[i].CreateSubMetaPersAgg(this.requestContext.StimMetaTree);
            }
        }

        /// <summary>
        /// Creates the sub persagg filters for the current hierarchy
        /// </summary>
        private void CreateSubPersAggFiltersForHierarchy()
        {
            for (int i = this.objectHierarchy.Count - 1; i >= 0; i--)
            {
                this.objectHierarchy[i].CreateSubPersAggFilter(this.requestContext);
            }
        }

        /// <summary>
        /// Creates the sub persagg handles for the current hierarchy
        /// </summary>
        private void CreateSubPersAggHandlesForHierarchy()
        {
            for (int i = this.objectHierarchy.Count - 1; i >= 0; i--)
            {
                this.objectHierarchy[i].CreateSubPersAggHandle(this.requestContext);
            }
        }
        #endregion

        #region IEnumerable<BusinessObjectHierarchyElement> Members

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the collection.</returns>
        public IEnumerator<BusinessObjectHierarchyElement> GetEnumerator()
        {
            return this.objectHierarchy.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>An <see cref="T:{System.Collections.IEnumerator}" /> object that can be used to iterate through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Replaces the element type.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="element">The new element.</param>
        /// <returns><c>true</c> if the element was replaced, <c>false</c> if the type was not found.</returns>
        public bool ReplaceElementByType(Type type, BusinessObjectHierarchyElement element)
        {
            // Only the first element with a matching DataType is replaced, and the new element
            // takes the old one's index in the chain.
            int index = this.objectHierarchy.FindIndex(e => e.DataType == type);
            if (index < 0)
            {
                // When no element matches, the list is left unchanged.
                return false;
            }

            this.objectHierarchy[index] = element;
            return true;
        }
        #endregion
    }
}
