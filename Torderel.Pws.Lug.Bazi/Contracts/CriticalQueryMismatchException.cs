using System;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;

using Torderel.Pws.Lug.Bazi.Dmt;

namespace Torderel.Pws.Lug.Bazi.Contracts
{
    /// <summary>
    /// This exception should be thrown in cases in which the queried database contents did not match the required shape
    /// of these contents on a semantic basis (i.e. it is either not the desired client or default packages were not
    /// contained in the query results).
    /// </summary>
    [Serializable]
    public class CriticalQueryMismatchException : Exception
    {       
        /// <summary>
        /// Initializes a new instance of the <see cref="CriticalQueryMismatchException"/> type using the following parameters.
        /// </summary>
        public CriticalQueryMismatchException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CriticalQueryMismatchException"/> type using the following parameters.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public CriticalQueryMismatchException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CriticalQueryMismatchException"/> type using the following parameters.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        /// <param name="innerException">
        /// he exception that is the cause of the current exception. If the innerException parameter is not null, 
        /// the current exception is raised in a catch block that handles the inner exception.
        /// </param>
        public CriticalQueryMismatchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="CriticalQueryMismatchException"/> type using the following parameters.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo">serialization info</see>.</param>
        /// <param name="context">The <see cref="StreamingContext">streaming context</see>.</param>
        protected CriticalQueryMismatchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
