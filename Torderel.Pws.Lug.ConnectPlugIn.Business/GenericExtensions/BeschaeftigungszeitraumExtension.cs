/*
 * Builds the select filter for class id 514 by the same object-id rule as
 * UseObjectIdAsIdPersAggExtensionBase, but derives from PersAggExtensionBase directly.
 */
using System;
using System.Globalization;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class BeschaeftigungszeitraumExtension : PersAggExtensionBase
    {
        /// <summary>
        /// Gets the class id.
        /// </summary>
        /// <value>The class id.</value>
        public override int ClassId
        {
            get { return 514; }
        }

        /// <summary>
        /// Creates the select filter.
        /// </summary>
        /// <param name="requestContext">The request context.</param>
        /// <param name="filterId"></param>
        /// <param name="defaultCreateFilter">The extension method.</param>
        /// <returns></returns>
        public override string CreateSelectFilter(RequestContext requestContext, string filterId, Func<string> defaultCreateFilter)
        {
            // No filter id means an empty filter; the default filter builder is not used.
            if (string.IsNullOrEmpty(filterId))
            {
                return string.Empty;
            }

            // The Client element of the context graph must exist. Example: client "3" and filterId
            // "5" form "3000000000005" before parsing.
            var objectId = requestContext.ContextGraph.GetElementByType(typeof(Client)).FilterId +
                           filterId.PadLeft(12, '0');
            var omObjectId = OMObjectId.CreateInstance();
            // If SetFromSQL rejects the string, the request stops with a TechnicalException;
            // otherwise ConvToStr gives the text placed in the filter.
            if (!omObjectId.SetFromSQL(objectId))
            {
                throw new TechnicalException(GeneralConstants.Messages.MalformedObjectId(objectId));
            }

            return string.Format(CultureInfo.InvariantCulture, "(objectId = '{0}')", omObjectId.ConvToStr());
        }
    }
}
