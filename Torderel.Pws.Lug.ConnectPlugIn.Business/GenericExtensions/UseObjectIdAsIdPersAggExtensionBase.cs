/*
 * Turns a filter id into an exact objectId filter by combining the client's filter id with the
 * element id.
 */
using System;
using System.Globalization;

using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal abstract class UseObjectIdAsIdPersAggExtensionBase : PersAggExtensionBase
    {
        public override string CreateSelectFilter(RequestContext requestContext, string filterId, Func<string> defaultCreateFilter)
        {
            // An empty filterId yields an empty filter, and defaultCreateFilter is never called.
            if (string.IsNullOrEmpty(filterId))
            {
                return string.Empty;
            }

            // Example: client "7" and filterId "42" give "7000000000042". Ids longer than 12
            // characters are not shortened.
            var objectId = requestContext.ContextGraph.GetElementByType(typeof(Client)).FilterId +
                           filterId.PadLeft(12, '0');
            var omObjectId = OMObjectId.CreateInstance();
            // A string that SetFromSQL rejects stops the request with a TechnicalException naming
            // the built id.
            if (!omObjectId.SetFromSQL(objectId))
            {
                throw new TechnicalException(GeneralConstants.Messages.MalformedObjectId(objectId));
            }

            return string.Format(CultureInfo.InvariantCulture, "(objectId = '{0}')", omObjectId.ConvToStr());
        }
    }
}
