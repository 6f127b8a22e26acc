/*
 * Creates one employee under a client and returns it as the step's result. Execute passes
 * CreateNewEmployeeAction as a callback to ActionExecuter together with PermissionService. The
 * callback opens CielMainService handles in a fixed order: first kind 300, then the client,
 * filtered by the Client number in Repository, then kind 550 with the client handle as parent. It
 * then checks and converts the NewEmployee from Repository, creates and saves the employee, and
 * reads the surname, first name and number back into an Employee in ResultList.
 */
using System;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
using Torderel.Framework.ServiceModel;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business.Version2;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions;
using Torderel.Pws.Lug.Wrap;
using Torderel.Pws.Lug.Wrap.CIEL;
using System.Globalization;
using Torderel.Pws.Basis.IamHelper;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessActions
{
    [BusinessSubject("Torderel.Pws.Lug.ConnectPlugIn.Business.BusinessActions.NewEmployeeAction"), CLSCompliant(false)]
    public sealed class NewEmployeeAction : TorderelConnectBusinessSubject
    {
        [ServiceDependency]
        public IPermissionService PermissionService
        {
            get;
            set;
        }

        public override void Execute()
        {
            new ActionExecuter(this, PermissionService, CreateNewEmployeeAction).Execute();
        }

        public override void Rollback()
        {
        }

        /// <summary>
        /// Each check throws ConceptualException as soon as it fails, so none of the later steps
        /// run. In particular, nothing is added to ResultList unless both the create and the save
        /// succeed.
        /// </summary>
        void CreateNewEmployeeAction(RequestContext requestContext)
        {
            CreateAccountantHandle(requestContext);
            // The client handle has to exist first, because it is passed as the parent when the
            // employee handle is created.
            CDLCIEL_HandleAggHandle clientHandle = CreateClientHandle(requestContext);
            CDLCIEL_HandleAggHandle newEmployeeHandle = CreateEmployeeHandle(requestContext, clientHandle);

            NewEmployee newEmployee = Repository.GetSingularContent<NewEmployee>();
            CreateAndSaveNewEmployee(requestContext, newEmployee, newEmployeeHandle);
            CreateAndStoreResultObjectEmployee(requestContext, newEmployeeHandle);
        }

        /// <summary>
        /// Calls CreateNewPersAgg with kind 300 and every argument other than the handle set to
        /// null. The status it returns is not examined here.
        /// </summary>
        static CDLCIEL_HandleAggHandle CreateAccountantHandle(RequestContext requestContext)
        {
            CDLCIEL_HandleAggHandle accHandle = CDLCIEL_HandleAggHandle.CreateInstance();
            const ushort accountantPersAggKnz = 300;
            requestContext.CielMainService.CreateNewPersAgg(accountantPersAggKnz, null, null, null, null, accHandle);
            return accHandle;
        }

        static string GetCommencementOfEmploymentString(NewEmployee newEmployee)
        {
            // A missing start date counts as incomplete input and stops the step before any
            // employee data is written.
            if (!newEmployee.DateOfCommencementOfEmployment.HasValue)
            {
                throw new ConceptualException(GeneralConstants.Messages.ObjectToWriteNotComplete);
            }

            return DataProviderBase.ConvertDateToOflString(newEmployee.DateOfCommencementOfEmployment.Value);
        }

        static string GetAccountingMonthString(NewEmployee newEmployee)
        {
            DateTime firstAccountingMonth;
            // A FirstAccountingMonth that cannot be parsed gives the same message as a missing
            // start date, so the message alone does not show which field was at fault.
            if (!DataProviderBase.ConvertApiStringToMonthOfEmergence(newEmployee.FirstAccountingMonth, out firstAccountingMonth))
            {
                throw new ConceptualException(GeneralConstants.Messages.ObjectToWriteNotComplete);
            }

            return DataProviderBase.ConvertMonthOfEmergenceToLugOflString(firstAccountingMonth);
        }

        static void CreateAndSaveNewEmployee(RequestContext requestContext, NewEmployee newEmployee, CDLCIEL_HandleAggHandle newEmployeeHandle)
        {
            // Both conversions run before any CielMainService call. Incomplete input therefore
            // fails without touching the employee handle. If both fields are bad, the month check
            // throws first.
            string accountingMonthString = GetAccountingMonthString(newEmployee);
            string commencementOfEmploymentString = GetCommencementOfEmploymentString(newEmployee);

            // Argument order: personnel number, surname, first name, start date string, first
            // accounting month string.
            CDLCIEL_Data4NewMA newEmployeeData = CDLCIEL_Data4NewMA.CreateInstance(
                newEmployee.PersonnelNumber, newEmployee.Surname,
                newEmployee.FirstName, commencementOfEmploymentString, accountingMonthString);

            // Any status other than WRAP_CIEL_OK is treated as failure. Save is only attempted
            // after NewMitarbeiter has succeeded.
            if (requestContext.CielMainService.NewMitarbeiter(newEmployeeHandle, newEmployeeData) != CIELDefines.WRAP_CIEL_OK)
            {
                throw new ConceptualException(GeneralConstants.Messages.CannotCreateObject("Employee"));
            }

            if (requestContext.CielMainService.Save(newEmployeeHandle) != CIELDefines.WRAP_CIEL_OK)
            {
                throw new ConceptualException(GeneralConstants.Messages.SaveUnsuccessful);
            }
        }

        static CDLCIEL_HandleAggHandle CreateEmployeeHandle(RequestContext requestContext, CDLCIEL_HandleAggHandle clientHandle)
        {
            CDLCIEL_HandleAggHandle newEmployeeHandle = CDLCIEL_HandleAggHandle.CreateInstance();
            const ushort persAggKnz = (ushort)ClassID.MITARBEITER; //Create instance of a new employee (see documentation on CIEL.dll functions)
            //sort only by key, to not display all employees
            //EOF: the client has no employees yet, and the handle stays bound for the new one
            int result = requestContext.CielMainService.CreateNewPersAgg(persAggKnz, null, clientHandle, "Arbeitnehmer", null, newEmployeeHandle, CIELDefines.WRAP_CIEL_DEFAULT_SORT_KEY);
            if (result != CIELDefines.WRAP_CIEL_OK && result != CIELDefines.WRAP_CIEL_EOF)
            {
                throw new ConceptualException(GeneralConstants.Messages.CannotCreateObject("Employee"));				
            }

            return newEmployeeHandle;
        }

        CDLCIEL_HandleAggHandle CreateClientHandle(RequestContext requestContext)
        {
            Client client = Repository.GetSingularContent<Client>();
            // The number is formatted with the invariant culture, and ?? turns a null result into
            // an empty string. Single quotes are doubled so the value stays inside the quoted
            // filter literal. For example, 1042 gives MDT_Nr = '1042', and 12'3 gives MDT_Nr =
            // '12''3'.
            string clientNumber = (Convert.ToString(client.Number, CultureInfo.InvariantCulture) ?? String.Empty).Replace("'", "''");
            CDLCIEL_StrResultsetFilter filter = CDLCIEL_StrResultsetFilter.CreateInstance(String.Format(CultureInfo.InvariantCulture, "MDT_Nr = '{0}'", clientNumber));
            const ushort persAggKnz = (ushort)ClassID.MANDANT; //show all agreements
            CDLCIEL_HandleAggHandle clientHandle = CDLCIEL_HandleAggHandle.CreateInstance();
            // Any status other than WRAP_CIEL_OK ends the whole action before the employee handle
            // is created.
            if (requestContext.CielMainService.CreateNewPersAgg(persAggKnz, filter, null, null, null, clientHandle, CIELDefines.WRAP_CIEL_DEFAULT_SORT_KEY) != CIELDefines.WRAP_CIEL_OK)
            {
                throw new ConceptualException(GeneralConstants.Messages.CannotCreateObject("Client"));
            }

            return clientHandle;
        }

        static void CreateAndStoreResultObjectEmployee(RequestContext requestContext, CDLCIEL_HandleAggHandle newEmployeeHandle)
        {
            Employee resultObject = new Employee();
            
            string buffer;
            // The values are read back through the saved employee handle, not copied from the
            // NewEmployee input. The same buffer is reused for each attribute, and the status
            // returned by GetAttribute is not examined.
            requestContext.CielMainService.GetAttribute(newEmployeeHandle, "Familienname von Name von MA_Allgemeine_Daten", out buffer);
            resultObject.Surname = buffer;
            requestContext.CielMainService.GetAttribute(newEmployeeHandle, "Vorname von Name von MA_Allgemeine_Daten", out buffer);
            resultObject.FirstName = buffer;
            requestContext.CielMainService.GetAttribute(newEmployeeHandle, "Mitarbeiternummer", out buffer);
            resultObject.Id = buffer;

            // ResultList is the only place the created employee is returned to the caller.
            requestContext.ResultList.Add(resultObject);
        }
    }
}
