/*
 * Builds the select filter for class id 594 from up to three parts joined with "und". The first is
 * a Zaehler clause from the filter id. Read or Delete requests add an objectId range bounded by
 * the client. Read requests also add a Zuordnungsmonat clause from the month and year of
 * ReferenceDate.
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
    internal sealed class BlKalenderbuchungExtension : PersAggExtensionBase
    {
        /// <summary>
        /// Gets the class id for this persistent aggregation.
        /// </summary>
        /// <value>The class id.</value>
        public override int ClassId
        {
            get { return 594; }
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
            // Rejects a filterId containing a single quote, since the id is embedded between
            // single quotes.
            if (!string.IsNullOrEmpty(filterId) && filterId.IndexOf('\'') >= 0)
            {
                throw new TechnicalException(GeneralConstants.Messages.MalformedObjectId(filterId));
            }

            // An empty filter id selects every row whose Zaehler is not empty. Example: "4" gives
            // "(Zaehler = '4')".
            var selectFilter = string.IsNullOrEmpty(filterId)
                ? string.Format(CultureInfo.InvariantCulture, "(Zaehler <> '')")
                : string.Format(CultureInfo.InvariantCulture, "(Zaehler = '{0}')", filterId);

            // Both Read and Delete requests are limited to the client's objectId range; other
            // modes keep only the Zaehler clause.
            if ((requestContext.RequestMode & (RequestModes.Read | RequestModes.Delete)) != 0)
            {
                var clientFilterItem = requestContext.ContextGraph.GetElementByType(typeof(Client));
                if (clientFilterItem == null)
                {
                    throw new TechnicalException(
                        GeneralConstants.Messages.HierarchyElementNotFound(typeof(Client)));
                }

                int clientId;
                // The client FilterId must parse as an int, otherwise a ConceptualException is
                // thrown.
                if (!int.TryParse(clientFilterItem.FilterId, out clientId))
                {
                    throw new ConceptualException(GeneralConstants.Messages.ClientIdInvalid);
                }

                // The lowest and highest object ids of the client, rendered as strings by
                // ConvToStr.
                var objectIdMin = OMObjectId.CreateInstance().Assign(OMUniqueId.GetMin(clientId)).ConvToStr();
                var objectIdMax = OMObjectId.CreateInstance().Assign(OMUniqueId.GetMax(clientId)).ConvToStr();

                if (!string.IsNullOrEmpty(selectFilter))
                {
                    selectFilter = string.Format(CultureInfo.InvariantCulture, "{0} und ", selectFilter);
                }

                // Appends "(objectId >= "<min>" und objectId <= "<max>")" after the Zaehler
                // clause.
                selectFilter = string.Format(CultureInfo.InvariantCulture, "{0}(objectId >= \"{1}\" und objectId <= \"{2}\")", selectFilter, objectIdMin, objectIdMax);
            }

            // For Read requests, the date clause comes last, after the range added above.
            if ((requestContext.RequestMode & RequestModes.Read) != 0)
            {
                string assignmentMonth;

                // The accounting date is built from ReferenceDate's month and year only, then
                // written as text into assignmentMonth for the Zuordnungsmonat comparison.
                Abrechnungsdatum
                    .CreateInstance(
                        // ReSharper disable once PossibleInvalidCastException
                        (ushort) requestContext.ReferenceDate.Month,
                        // ReSharper disable once PossibleInvalidCastException
                        (ushort) requestContext.ReferenceDate.Year)
                    .ConvToOFL(out assignmentMonth, TLOutputFormat.EDevice.eDEV_OPTIONRIGHT);

                selectFilter = string.Format(CultureInfo.InvariantCulture, "{0} und (Zuordnungsmonat = '{1}')",
                    selectFilter, assignmentMonth);
            }

            return selectFilter;
        }
    }
}
