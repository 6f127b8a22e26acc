/*
 * Customizes employee handling. CreateSelectFilter matches Mitarbeiternummer to the filter id,
 * returns an empty filter for an empty id, and never uses the default callback. Two fields can
 * defer to a setting on the client: a contribution group type of "4" and a tax-calculation value
 * of "0". GetEnumLikeClientSetting replaces such a value with the client's historic enum value.
 * IsEnumLikeClientSetting reports whether an incoming API value equals that client value. All
 * other fields pass through unchanged or report false.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	using System.Globalization;
	using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
	using Torderel.Pws.Lug.Wrap.CIEL;

	sealed class MitarbeiterExtension : PersAggExtensionBase
	{
		public override int ClassId => (int) ClassID.MITARBEITER;

		public override string CreateSelectFilter(RequestContext requestContext, string filterId, System.Func<string> defaultCreateFilter)
		{
			if (!string.IsNullOrEmpty(filterId))
			{
				return string.Format(
					CultureInfo.InvariantCulture,
					"(Mitarbeiternummer = '{0}')",
					filterId);
			}

			return string.Empty;
		}

		public override string GetEnumLikeClientSetting(RequestContext requestContext, int fieldId, string propertyValue)
		{
			switch (fieldId)
			{
				case (int) FieldIdentifier.ContributionGroupType: // effectively SocialInsurance.ContributionGroupKnappschaft
					// Only the value "4" is resolved from the client's attribute; any other value
					// is returned as given.
					if (string.CompareOrdinal("4", propertyValue) == 0)
					{
						var parent = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
						var attribute = requestContext.StimMetaTree.FindAttributeByFieldId((int) FieldIdentifier.ContributionGroupKnappschaft); // effectively Client.KnappschaftPrivat
						return EnumConversion.GetHistoricEnum(requestContext, parent, attribute);
					}

					return propertyValue;

				case (int) FieldIdentifier.CalculationOfTaxBasedOnPreviousPeriod: // effectively Activity.TaxProcedure
					// Only the value "0" is resolved from the client's attribute; any other value
					// is returned as given.
					if (string.CompareOrdinal("0", propertyValue) == 0)
					{
						var parent = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
						var attribute = requestContext.StimMetaTree.FindAttributeByFieldId((int) FieldIdentifier.ActivityTaxProcedure); // effectively Client.Lohnsteuerverfahren
						return EnumConversion.GetHistoricEnum(requestContext, parent, attribute);
					}

					return propertyValue;

				default:
					return propertyValue;
			}
		}

		public override bool IsEnumLikeClientSetting(RequestContext requestContext, int fieldId, object propertyValue)
		{
			// A value that is not a string becomes null here, and null only matches a null client
			// value.
			var apiValue = propertyValue as string;

			switch (fieldId)
			{
				// This returns true only when the stored SocialInsurance value is "4" and the
				// incoming API value equals the client's historic value. The client value is first
				// converted to API form with the listed conversion id.
				case (int) FieldIdentifier.ContributionGroupType:
					// compare read-only vs. read/write attribute to determine if the read-only attribute is equal to the default value
					var parentReadOnly = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(SocialInsurance));
					var attributeReadOnly = requestContext.StimMetaTree.FindAttributeByFieldId((int) FieldIdentifier.ContributionGroupType);
					var historicApiValueWriteOnly = EnumConversion.GetHistoricEnum(requestContext, parentReadOnly, attributeReadOnly);
					if (string.CompareOrdinal("4", historicApiValueWriteOnly) != 0) // effectively SocialInsurance.ContributionGroupKnappschaft
					{
						return false;
					}

					// fetch values
					var parentReadWrite = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
					attributeReadOnly = requestContext.StimMetaTree.FindAttributeByFieldId((int) FieldIdentifier.ContributionGroupKnappschaft);
					var historicApiValueReadOnly = EnumConversion.GetHistoricEnum(requestContext, parentReadWrite, attributeReadOnly);
					historicApiValueReadOnly = EnumConversion.ConvToApi(historicApiValueReadOnly, 8018);

					// compare
					return string.CompareOrdinal(apiValue, historicApiValueReadOnly) == 0;

				// This follows the same pattern as above, using the stored Activity value "0" and
				// the client's tax-procedure attribute converted with its own conversion id.
				case (int) FieldIdentifier.CalculationOfTaxBasedOnPreviousPeriod:
					// compare read-only vs. read/write attribute to determine if the read-only attribute is equal to the default value
					var parentReadOnly2 = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Activity));
					var attributeReadOnly2 = requestContext.StimMetaTree.FindAttributeByFieldId((int) FieldIdentifier.CalculationOfTaxBasedOnPreviousPeriod);
					var historicApiValueWriteOnly2 = EnumConversion.GetHistoricEnum(requestContext, parentReadOnly2, attributeReadOnly2);
					if (string.CompareOrdinal("0", historicApiValueWriteOnly2) != 0) // effectively Activity.TaxProcedure
					{
						return false;
					}

					// fetch values
					var parentReadWrite2 = requestContext.BusinessObjectHierarchy.GetElementByType(typeof(Client));
					attributeReadOnly2 = requestContext.StimMetaTree.FindAttributeByFieldId((int) FieldIdentifier.ActivityTaxProcedure);
					var historicApiValueReadOnly2 = EnumConversion.GetHistoricEnum(requestContext, parentReadWrite2, attributeReadOnly2);
					historicApiValueReadOnly2 = EnumConversion.ConvToApi(historicApiValueReadOnly2, 8306);

					// compare
					return string.CompareOrdinal(apiValue, historicApiValueReadOnly2) == 0;

				// Fields other than these two are never treated as client-derived settings.
				default:
					return false;
			}
		}
	}
}
