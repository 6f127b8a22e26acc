/*
 * Payroll engine field ids that the extensions name. AccountingDay is the day of a calendar
 * record, which no contract property carries; HourlyWageSource, the id field of an hourly wage,
 * also names that field's enumeration class.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal enum FieldIdentifier
    {
        ContributionGroupKnappschaft = 5050,
        ActivityTaxProcedure = 5060,
        CalculationOfTaxBasedOnPreviousPeriod = 5848,
        ContributionGroupType = 5878,
        HourlyWageSource = 6097,
        Month = 13220,
        DateOfEmergence = 14342,
        AccountingDay = 14343,
        Place = 50201,
        Location = 50205
    }
}
