/*
 * Holds one link of a ContextGraph: a business object's runtime type and its id. Both values are
 * fixed when the element is created and cannot change afterwards, and neither is checked for null.
 */
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// A single element of a context grap consisting of a data type and a key
    /// </summary>
    internal sealed class ContextGraphElement
    {
        /// <summary>
        /// Constructor of an context graph element.
        /// </summary>
        /// <param name="dataType">The data type of the context graph element</param>
        /// <param name="filterId">The filter ID of the context graph element</param>
        public ContextGraphElement(Type dataType, string filterId)
        {
            DataType = dataType;
            // FilterId holds the business object's Id as passed in by FillContextGraph.
            FilterId = filterId;
        }

        /// <summary>
        /// The filter ID of the context graph element.
        /// </summary>
        public string FilterId { get; }

        /// <summary>
        /// The data type of the context graph element.
        /// </summary>
        public Type DataType { get; }
    }
}
