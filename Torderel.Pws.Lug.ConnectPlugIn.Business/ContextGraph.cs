/*
 * Keeps the chain of business objects behind a request as an ordered list of elements, each
 * holding a runtime type and an Id. FillContextGraph rebuilds the list by walking from the given
 * node up through Parent. Index 0 is therefore the node passed in and the last element is the
 * topmost ancestor, and any earlier contents are discarded. Callers can enumerate the list, look
 * up elements by exact type, or change it in place with FindIndex, Insert, RemoveElementByType and
 * ReplaceElementByType.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Torderel.Connect.Contracts;
using Torderel.Framework;
using Torderel.Framework.ServiceBus;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// The chain of business objects of a request, each given by its data type and filter id
    /// </summary>
    internal sealed class ContextGraph : IEnumerable<ContextGraphElement>
    {
        /// <summary>
        /// Order matters: the nearest node comes first and its ancestors follow.
        /// </summary>
        private readonly List<ContextGraphElement> contextGraphList;

        /// <summary>
        /// Creates an empty context graph. The context graph contains a list of tupels of the entity type and filter id.
        /// </summary>
        public ContextGraph()
        {
            contextGraphList = new List<ContextGraphElement>();
        }

        /// <summary>
        /// Overwrites the entire context graph list by using the context graph transmitted from Business.Context.
        /// Always call this method the first time you want to initalisie or update the context graph.
        /// </summary>
        /// <param name="contextGraph">Context Graph of the Business.Context.ContextGraph object</param>
        public void FillContextGraph(ServiceBusObject contextGraph)
        {
            // Clearing first means each call replaces the chain instead of adding to it.
            contextGraphList.Clear();

            BusinessObject currentContextGraphNode = contextGraph;

            // The walk stops at the first null Parent. A null argument leaves the list empty.
            while (currentContextGraphNode != null)
            {
                // GetType records the runtime type, so later type lookups must use that exact
                // type.
                var contextGraphElement =
                    new ContextGraphElement(currentContextGraphNode.GetType(), currentContextGraphNode.Id);
                contextGraphList.Add(contextGraphElement);

                currentContextGraphNode = currentContextGraphNode.Parent;
            }
        }

        /// <summary>
        /// Gives back the enumerator of the context graph list
        /// </summary>
        public IEnumerator<ContextGraphElement> GetEnumerator()
        {
            return contextGraphList.GetEnumerator();
        }

        /// <summary>
        /// Gives back the enumerator of the context graph list
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns an element of the context graph by finding the type of the element
        /// </summary>
        public ContextGraphElement GetElementByType(Type type)
        {
            foreach (var contextGraphElement in contextGraphList)
            {
                // Exact equality is used, so a base type does not match a derived element. Only
                // the first match is returned.
                if (contextGraphElement.DataType == type)
                {
                    return contextGraphElement;
                }
            }

            return null;
        }

        public int FindIndex(Predicate<ContextGraphElement> match)
        {
            return contextGraphList.FindIndex(match);
        }

        public void Insert(int index, ContextGraphElement contextGraphElement)
        {
            // Index must lie between 0 and Count inclusive; otherwise List.Insert throws
            // ArgumentOutOfRangeException.
            contextGraphList.Insert(index, contextGraphElement);
        }

        public bool RemoveElementByType(Type type)
        {
            // Only the first element of that exact type is affected, and false signals that none
            // exists.
            var index = contextGraphList.FindIndex(e => e.DataType == type);
            if (index < 0)
            {
                return false;
            }

            contextGraphList.RemoveAt(index);
            return true;
        }

        public bool ReplaceElementByType(Type type, ContextGraphElement contextGraphElement)
        {
            var index = contextGraphList.FindIndex(e => e.DataType == type);
            if (index < 0)
            {
                return false;
            }

            // Replacing by index keeps the element's position in the chain.
            contextGraphList[index] = contextGraphElement;
            return true;
        }
    }
}
