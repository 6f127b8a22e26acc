/*
 * The standard export selector: it selects a client's rows of one entity by the client's object-id
 * range (objectId between @lowerObjectId and @upperObjectId) and nothing of packages that are not
 * client data. Derived selectors build their own command for a client. The export configuration
 * names a selector by its class name in the selector's type key.
 */
namespace Torderel.Pws.Lug.Bazi.Dmt.Selectors
{
    using System.Data.SqlClient;
    using Torderel.Framework.Diagnostics;
    using Torderel.Framework.ServiceBus.Contracts;
    using Torderel.Pws.Lug.Bazi.Data;

    internal class ClientOnlySelector
    {
        /// <summary>
        /// Returns the unexecuted command without a connection.
        /// </summary>
        public SqlCommand GenerateSelectCommand(Productivity productivity, CompositePackage compositePackage, DatabaseEntityDescription entity)
        {
            Guard.ArgumentNotNull(productivity, nameof(productivity));
            Guard.ArgumentNotNull(compositePackage, nameof(compositePackage));
            Guard.ArgumentNotNull(entity, nameof(entity));
            return GenerateSelectCommandForClient(productivity, compositePackage, entity);
        }

        protected virtual SqlCommand GenerateSelectCommandForClient(Productivity productivity, CompositePackage compositePackage, DatabaseEntityDescription entity)
        {
            string fullyQualifiedEntityName = DatabaseUtilities.GenerateDatabaseEntityName(entity);
            if (compositePackage.PackageType != CompositePackageType.ClientData)
            {
                return GenerateSelectCommandWithNonSelectingWhereClause(fullyQualifiedEntityName);
            }

            var command = new SqlCommand(DatabaseUtilities.GenerateSelectCommand(fullyQualifiedEntityName) + " where objectId between @lowerObjectId and @upperObjectId");
            DecorateCommandWithIdBoundaryParameters(command, DatabaseUtilities.RetrieveObjectIdBoundaries(productivity.ClientNumber));
            return command;
        }

        protected SqlCommand GenerateSelectCommandWithNonSelectingWhereClause(string entityName)
        {
            return new SqlCommand(DatabaseUtilities.GenerateSelectCommand(entityName) + " where 1 = 0");
        }

        protected void DecorateCommandWithIdBoundaryParameters(SqlCommand command, ObjectIdBoundary objectIdBoundary)
        {
            command.Parameters.AddWithValue("@lowerObjectId", objectIdBoundary.LowerBoundary);
            command.Parameters.AddWithValue("@upperObjectId", objectIdBoundary.UpperBoundary);
        }
    }
}
