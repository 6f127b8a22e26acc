/*
 * Adjusts calendar-record requests in three places: it adds the employee to the context graph, it
 * normalizes the date of emergence in the value dictionary, and it reshapes individual property
 * values. OnCompleteContextGraph takes the personnel number from the repository object and inserts
 * an Employee element directly after the calendar record. OnCompleteValueDictionary needs the
 * Client element in the business hierarchy. It clamps the requested month against the client's
 * current accounting date and writes the result to the record's "GueltigAbMonat" attribute. It
 * then splits the requested date into an accounting day plus a "yyyy-MM" month, and on update
 * rejects any change to the stored date.
 */
using System;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Framework.ServiceBus;
using Torderel.Connect.Contracts;
using Torderel.Pws.Lug.Wrap.TL;
using Torderel.Pws.Lug.Wrap.OM;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	using System.Globalization;
	using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;

	sealed class CalendarRecordExtension : BusinessObjectExtensionBase
	{
		public override Type BusinessObjectType => typeof(CalendarRecord);

		public override void OnCompleteContextGraph(RequestContext requestContext, IRepository repository)
		{
			// Runs for any mode that carries neither the Read flag nor the Delete flag.
			if ((requestContext.RequestMode & (RequestModes.Read | RequestModes.Delete)) == 0)
			{
				var type = BusinessObjectType;
				var businessObject = repository.GetSingularContent(type);
				// The personnel number is read through reflection on the CalendarRecord type. A
				// missing property or a null value both throw MandatoryFieldIsMissing.
				var infoPersonNumberField = type.GetProperty(nameof(CalendarRecord.PersonnelNumber));
           		
				if (infoPersonNumberField == null)
				{
					throw new ConceptualException(GeneralConstants.Messages.MandatoryFieldIsMissing(nameof(CalendarRecord.PersonnelNumber)));
				}
           		
				var rawInfoPersonNumber = infoPersonNumberField.GetValue(businessObject);
				if (rawInfoPersonNumber == null)
				{
					throw new ConceptualException(GeneralConstants.Messages.MandatoryFieldIsMissing(infoPersonNumberField.Name));
				}
           		
				var caseSensitiveInfoPersonNumber = rawInfoPersonNumber.ToString();
				DataProviderBase.ValidateField(caseSensitiveInfoPersonNumber, 6010, infoPersonNumberField.Name);

				// If no CalendarRecord element exists, FindIndex yields -1, and the Employee
				// element is then inserted at position 0.
				var realObjectIndex = requestContext.ContextGraph.FindIndex(ce => ce.DataType == type);
				var elementPerson = new ContextGraphElement(
					typeof(Employee), 
					caseSensitiveInfoPersonNumber);
				requestContext.ContextGraph.Insert(realObjectIndex + 1, elementPerson);
			}
		}

		public override void OnCompleteValueDictionary(RequestContext requestContext)
		{
			var clientElement = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
			var monthOfEmergenceLast = Abrechnungsdatum.CreateInstance();

			if (clientElement == null)
			{
				throw new TechnicalException(GeneralConstants.Messages.HierarchyElementNotFound(typeof(Client)));
			}

			// The accounting date is fetched before the DateOfEmergence check below, so the Client
			// element is required even when that field is absent.
			requestContext.CielMainService.ErmittleAktAbrDatum(clientElement.PersAggHandle, monthOfEmergenceLast);
			
			if (!requestContext.ValueDictionary.TryGetValue((int)FieldIdentifier.DateOfEmergence, out var parameterDate))
			{
				return;
			}

			var parameterMonth = (Date)parameterDate;

			DateTime monthOfEmergence;
			// The value used is the request's date when CompareDatesByMonth returns 1, and
			// otherwise the client's accounting date. A client without a defined accounting date
			// is rejected.
			if (monthOfEmergenceLast.IsDefined())
			{
				monthOfEmergence =
					DataProviderBase.CompareDatesByMonth(
						monthOfEmergenceLast.Value(),
						(DateTime)parameterMonth) == 1
						? (DateTime)parameterMonth
						: monthOfEmergenceLast.Value();
			}
			else
			{
				throw new ConceptualException(GeneralConstants.Messages.UnknownExceptionCause("The client does not contain a valid accounting month."));
			}

			monthOfEmergenceLast.Assign(monthOfEmergence);

			monthOfEmergenceLast.ConvToOFL(out var convertedString, TLOutputFormat.EDevice.OFLINE);

			var calendarElement = requestContext.BusinessObjectHierarchy.GetElementByType(BusinessObjectType);
			if (calendarElement != null)
			{
				requestContext.CielMainService.SetAttribute(calendarElement.PersAggHandle, "GueltigAbMonat", convertedString, OMCheckIntensity.CreateInstance(OMCheckIntensity.ECheckIntensity.NEU_DURCHSUCHBARKEIT_PRUEFEN));
			}
			else
			{
				throw new TechnicalException(GeneralConstants.Messages.HierarchyElementNotFound(BusinessObjectType));
			}

			// For a requested date on day 15, AccountingDay becomes 15, and DateOfEmergence is
			// replaced by that date's year and month as "yyyy-MM".
			requestContext.ValueDictionary.Add(FieldIdentifier.AccountingDay, (short)parameterMonth.Day, "date_of_emergence");

			// The re-add happens only if the removal succeeded. Since TryGetValue found the key
			// above, that is the expected path.
			if (requestContext.ValueDictionary.RemoveElement((int)FieldIdentifier.DateOfEmergence))
			{
				requestContext.ValueDictionary.Add(FieldIdentifier.DateOfEmergence, parameterMonth.ToString("yyyy-MM", CultureInfo.InvariantCulture), "date_of_emergence");
			}

			// On update, the stored month ("Zuordnungsmonat") and day ("Tag") are rebuilt into a
			// full date. Any difference from the requested date throws DateOfEmergenceChanged, so
			// the date of emergence cannot be changed once stored.
			if ((requestContext.RequestMode & RequestModes.Update) != 0)
			{
				var restResourceElement = requestContext.BusinessObjectHierarchy.GetRestResourceElement();

				requestContext.CielMainService.GetAttribute(restResourceElement.PersAggHandle, "Tag", out string accountingDay);
				requestContext.CielMainService.GetAttribute(restResourceElement.PersAggHandle, "Zuordnungsmonat", out string monthOfEmergenceString);

				if (!DataProviderBase.ConvertLugOflStringToMonthOfEmergence(monthOfEmergenceString, out var monthOfEmergenceCielRaw))
				{
					throw new TechnicalException(GeneralConstants.Messages.CannotReadExistingData("date_of_emergence"));
				}

				if (!int.TryParse(accountingDay, NumberStyles.Integer, CultureInfo.InvariantCulture, out var cielAccountingDay))
				{
					throw new TechnicalException(GeneralConstants.Messages.CannotReadExistingData("date_of_emergence"));
				}

				var monthOfEmergenceCiel = new DateTime(monthOfEmergenceCielRaw.Year, monthOfEmergenceCielRaw.Month, cielAccountingDay);
				if ((DateTime)parameterMonth != monthOfEmergenceCiel)
				{
					throw new ConceptualException(GeneralConstants.Messages.DateOfEmergenceChanged);
				}
			}
		}

		public override object OnSetProperty(RequestContext requestContext, int propertyFieldId, object value)
		{
			// For Place and Location, the value is suppressed (null is returned) while the
			// record's "IstAbgerechnet" attribute equals "N". Any other attribute value lets the
			// value through.
			if (propertyFieldId == (int) FieldIdentifier.Place || propertyFieldId == (int) FieldIdentifier.Location)
			{
				var calendarElement = requestContext.BusinessObjectHierarchy.GetElementByType(BusinessObjectType);

				requestContext.CielMainService.GetAttribute(calendarElement.PersAggHandle, "IstAbgerechnet", out string exported);
				if (string.Equals(exported, "N"))
				{
					return null;
				}
			}
			else if (propertyFieldId == (int) FieldIdentifier.Month || propertyFieldId == (int) FieldIdentifier.DateOfEmergence)
			{
				var calendarElement = requestContext.BusinessObjectHierarchy.GetElementByType(BusinessObjectType);

				requestContext.CielMainService.GetAttribute(calendarElement.PersAggHandle, "Tag", out string accountingDay);

				if (!DataProviderBase.ConvertApiStringToMonthOfEmergence((string) value, out var monthOfEmergenceRaw))
				{
					throw new TechnicalException(GeneralConstants.Messages.CannotReadExistingData("date_of_emergence"));
				}

				if (!int.TryParse(accountingDay, NumberStyles.Integer, CultureInfo.InvariantCulture, out var cielAccountingDay))
				{
					throw new TechnicalException(GeneralConstants.Messages.CannotReadExistingData("date_of_emergence"));
				}

				var monthOfEmergence = new DateTime(monthOfEmergenceRaw.Year, monthOfEmergenceRaw.Month, cielAccountingDay);
				value = (Date) monthOfEmergence;
			}

			return value;
		}
	}
}
