/*
 * Thrown when the plug-in or the payroll engine fails, whatever the request held.
 */
using Torderel.Connect.Contracts.Message;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions
{
    public sealed class TechnicalException : LugException
    {
        public TechnicalException(ProcessMessage processMessage)
            : base(processMessage)
        {
        }
    }
}
