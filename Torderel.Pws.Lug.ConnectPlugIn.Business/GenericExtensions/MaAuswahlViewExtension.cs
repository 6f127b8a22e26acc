/*
 * Before the employee-selection view handle is created, narrows its filter using the client's
 * current accounting date. The filter keeps rows where Austritt is empty, where
 * Letzter_abzur_Monat is at or after that accounting date, or where Austritt is at or after the
 * same date. It is merged with any existing PersAggFilter, and the merged filter replaces it.
 */
using System.Text;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.CIEL;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.TL;
using ClassID = Torderel.Pws.Lug.Wrap.CIEL.ClassID;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	sealed class MaAuswahlViewExtension : PersAggExtensionBase
	{
		public override int ClassId => (int)ClassID.MA_AUSWAHLVIEW;

		public override void BeforeCreateNewPersAggHandle(RequestContext requestContext, BeforeCreateNewPersAggHandleParams parameter)
		{
			var clientElement = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
			if (clientElement == null)
			{
				throw new TechnicalException(Contracts.GeneralConstants.Messages.HierarchyElementNotFound(typeof(Client)));
			}

			using (var currentAccountingDate = Abrechnungsdatum.CreateInstance())
			{
				requestContext.CielMainService.ErmittleAktAbrDatum(clientElement.PersAggHandle, currentAccountingDate);

				currentAccountingDate.ConvToOFL(out var accountingDateString, TLOutputFormat.EDevice.OFLINE);

				// The same date is rendered twice: once in Abrechnungsdatum form for the
				// Letzter_abzur_Monat comparison, and once as a plain Datum for the Austritt
				// comparison.
				string parameterMonthString;
				using (var parameterMonth = Datum.CreateInstance())
				{
					parameterMonth.Assign(currentAccountingDate.Value());

					parameterMonth.ConvToOFL(out parameterMonthString, TLOutputFormat.EDevice.OFLINE);
				}

				var builder = new StringBuilder();
				builder.Append("Austritt = '' ");
				builder.Append("oder Letzter_abzur_Monat >= '");
				builder.Append(accountingDateString);
				builder.Append("' oder Austritt >= '");
				builder.Append(parameterMonthString);
				builder.Append("'");
				
				using (var strResultsetFilter = CDLCIEL_StrResultsetFilter.CreateInstance(builder.ToString()))
				{
					// The new condition is combined with the filter the caller already supplied.
					// The resulting filter object is handed to the parameter and is not disposed
					// here.
					var filter = CDLCIEL_ResultsetFilter.GetFilterString(null, parameter.PersAggFilter, strResultsetFilter);
					parameter.PersAggFilter = CDLCIEL_StrResultsetFilter.CreateInstance(filter);
				}
			}
		}
	}
}
