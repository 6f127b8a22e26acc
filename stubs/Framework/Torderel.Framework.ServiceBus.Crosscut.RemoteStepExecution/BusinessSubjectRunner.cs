/*
 * Stand-in for the Connect service bus: runs a business subject by its [BusinessSubject] name. It
 * creates the subject from the application's assemblies, fills its [ServiceDependency] properties,
 * hands it the repository and the operation result and calls Execute; when Execute throws, it calls
 * Rollback and rethrows.
 */
using System;
using System.Linq;
using Torderel.Connect.Contracts.ServiceBus.Crosscut;
using Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution.Attributes;
using Torderel.Framework.ServiceModel;
using Torderel.Pws.Basis.IamHelper;

namespace Torderel.Framework.ServiceBus.Crosscut.RemoteStepExecution
{
    public static class BusinessSubjectRunner
    {
        public static void Execute(string businessSubjectName, IRepository repository, TorderelConnectOperationResult operationResult)
        {
            var type = ApplicationTypes.FindSingle(
                candidate => candidate.GetCustomAttributes(typeof(BusinessSubjectAttribute), false)
                    .Cast<BusinessSubjectAttribute>()
                    .Any(subject => subject.Name == businessSubjectName),
                "business subject \"" + businessSubjectName + "\"");
            var businessSubject = Activator.CreateInstance(type) as TorderelConnectBusinessSubject;
            if (businessSubject == null)
            {
                throw new InvalidOperationException(type.FullName + " is not a business subject.");
            }

            foreach (var property in type.GetProperties().Where(property => property.IsDefined(typeof(ServiceDependencyAttribute), true)))
            {
                property.SetValue(businessSubject, CreateService(property.PropertyType));
            }

            businessSubject.Repository = repository;
            businessSubject.TorderelConnectOperationResult = operationResult;
            try
            {
                businessSubject.Execute();
            }
            catch
            {
                businessSubject.Rollback();
                throw;
            }
        }

        private static object CreateService(Type serviceContract)
        {
            if (serviceContract == typeof(IPermissionService))
            {
                return new SettingsPermissionService();
            }

            throw new NotSupportedException("The service bus provides no service " + serviceContract.FullName + ".");
        }
    }
}
