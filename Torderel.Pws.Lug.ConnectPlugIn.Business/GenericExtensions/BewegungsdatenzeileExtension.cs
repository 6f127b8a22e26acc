/*
 * Builds the select filter for class id 680 from up to three parts joined with "und". The first is
 * a StornoZaehler/IstStorno clause from the filter id. Read or Delete requests add a client
 * objectId range. Read requests also add a Nachberechnungsdatum clause taken from the month and
 * year of ReferenceDate.
 */
using System;
using System.Globalization;

using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.OM;
using Torderel.Pws.Lug.Wrap.TL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class BewegungsdatenzeileExtension : PersAggExtensionBase
    {
        /// <summary>
        /// Gets the class id.
        /// </summary>
        /// <value>The class id.</value>
        public override int ClassId
        {
            get { return 680; }
        }

        /// <summary>
        /// Creates the select filter.
        /// </summary>
        /// <param name="requestContext">The request context.</param>
        /// <param name="filterId"></param>
        /// <param name="defaultCreateFilter">The create filter.</param>
        /// <returns></returns>
        public override string CreateSelectFilter(RequestContext requestContext, string filterId, Func<string> defaultCreateFilter)
        {
            // A single quote is rejected because filterId is placed between single quotes in the
            // clause.
            if (!string.IsNullOrEmpty(filterId) && filterId.IndexOf('\'') >= 0)
            {
                throw new TechnicalException(GeneralConstants.Messages.MalformedObjectId(filterId));
            }

            // Without a filter id, only IstStorno is constrained. Example: "12" gives
            // "(StornoZaehler = '12') und (IstStorno = ' ')".
            string selectFilter = string.IsNullOrEmpty(filterId)
                ? string.Format(CultureInfo.InvariantCulture, "(IstStorno = ' ')")
                : string.Format(CultureInfo.InvariantCulture, "(StornoZaehler = '{0}') und (IstStorno = ' ')", filterId);

            // Requests with neither the Read nor the Delete flag keep only the first clause.
            if ((requestContext.RequestMode & (RequestModes.Read | RequestModes.Delete)) != 0)
            {
                var clientFilterItem = requestContext.ContextGraph.GetElementByType(typeof(Client));
                if (clientFilterItem == null)
                {
                    throw new TechnicalException(
                        GeneralConstants.Messages.HierarchyElementNotFound(typeof(Client)));
                }

                int clientId;
                // A client FilterId that does not parse as an int raises ConceptualException.
                if (!int.TryParse(clientFilterItem.FilterId, out clientId))
                {
                    throw new ConceptualException(GeneralConstants.Messages.ClientIdInvalid);
                }

                // GetMin and GetMax give the lowest and highest object ids of this client, so the
                // range limits rows to that client.
                var objectIdMin = OMObjectId.CreateInstance().Assign(OMUniqueId.GetMin(clientId)).ConvToStr();
                var objectIdMax = OMObjectId.CreateInstance().Assign(OMUniqueId.GetMax(clientId)).ConvToStr();

                if (!string.IsNullOrEmpty(selectFilter))
                {
                    selectFilter = string.Format(CultureInfo.InvariantCulture, "{0} und ", selectFilter);
                }

                // The result has the form "<clause> und (objectId >= "<min>" und objectId <=
                // "<max>")".
                selectFilter = string.Format(CultureInfo.InvariantCulture, "{0}(objectId >= \"{1}\" und objectId <= \"{2}\")", selectFilter, objectIdMin, objectIdMax);
            }

            // Read requests also passed the block above, so their filter ends with the objectId
            // range followed by the date clause. Delete requests stop before this step.
            if ((requestContext.RequestMode & RequestModes.Read) != 0)
            {
                string reAccountingDate;

                // Only the month and year of ReferenceDate enter the date; ConvToOFL writes its
                // text form into reAccountingDate.
                Abrechnungsdatum
                    .CreateInstance(
                        // ReSharper disable once PossibleInvalidCastException
                        (ushort) requestContext.ReferenceDate.Month,
                        // ReSharper disable once PossibleInvalidCastException
                        (ushort) requestContext.ReferenceDate.Year)
                    .ConvToOFL(out reAccountingDate, TLOutputFormat.EDevice.eDEV_OPTIONRIGHT);

                selectFilter = string.Format(CultureInfo.InvariantCulture, "{0} und (Nachberechnungsdatum = '{1}')",
                    selectFilter, reAccountingDate);
            }

            return selectFilter;
        }
    }
}
