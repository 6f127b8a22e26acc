using System;
using System.Collections.Generic;
using Torderel.Framework.ServiceBus.Contracts;
using Torderel.Pws.Lug.Bazi.Dmt;

namespace Torderel.Pws.Lug.Bazi.Contracts
{
    /// <summary>
    /// Represents a query result and stores query information about the package, invalid packages and 
    /// <see cref="PackageMetadata" /> outcasts of the query.
    /// </summary>
    public class QueryResult
    {
        /// <summary>
        /// Gets or sets the package content type of the packages that were 
        /// returned with this query result.
        /// </summary>
        /// <remarks>
        /// This property was introduced on the occasion of resovling defect 61647. If a 
        /// distributable package is queried there may be a conflict if the 
        /// distributable packages in the database are last modified with distribution content 
        /// version 1.0 (as for DK <= DMT 4.23) and there is at the same time another 
        /// package with version 2.0 (as for DK = 4.24) in the database with the lower object id.
        ///
        /// If custom contents would be checked here the query for the contents would run endlessly
        /// because the appsel would never be satisfied with the results. Therefore if distribution 
        /// content is being queried these packages are in any case queried by the standard object 
        /// selector.
        /// </remarks>
        /// <seealso cref="PackageContentTypeUtility"/>
        public string PackageContentType { get; set; }

        /// <summary>
        /// Gets a list of all errors that were encountered during the query.
        /// </summary>
        /// <remarks>
        /// Each entry is a key-value pair with the ObjectId of the package
        /// that was found to be problematic and the error type of the discovered problem.
        /// </remarks>
        public IDictionary<Tuple<string, int>, Tuple<PackageMetadata, ErrorType>> Errors { get; } = new Dictionary<Tuple<string, int>, Tuple<PackageMetadata, ErrorType>>();

        /// <summary>
        /// Gets a list of all packages that were queries given the package criteria.
        /// </summary>
        public IList<Tuple<Productivity, PackageDescription, PackageMetadata>> Packages { get; } = new List<Tuple<Productivity, PackageDescription, PackageMetadata>>();

        /// <summary>
        /// Represents several kinds of errors that might are discovered during query.
        /// </summary>
        public enum ErrorType
        {
            /// <summary>
            /// A package returned with the query lacked metadata.
            /// </summary>
            MissingPackageMetadata,

            /// <summary>
            /// A package returned with the query contained metadata but of an unsupported version.
            /// </summary>
            UnsupportedPackageMetadata,

            /// <summary>
            /// A package returned with the query has an invalid content type for the context of the query.
            /// </summary>
            /// <remarks>
            /// See also <see cref="PackageContentType" />.
            /// </remarks>
            InvalidPackageContentType,

            /// <summary>
            /// A package returned with the query has no associated package description.
            /// </summary>
            PackageDescriptionMissing,

            /// <summary>
            /// A package returned with the query could not be located in the underlying database.
            /// </summary>
            /// <remarks>
            /// This error type should only be used if the instance is of type ExportQueryResult.
            /// </remarks>
            PackageEntityTypeToImportMissing
        }
    }

    
}
