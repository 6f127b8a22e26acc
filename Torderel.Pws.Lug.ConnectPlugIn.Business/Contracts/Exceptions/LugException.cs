/*
 * The base of the plug-in's own exceptions: it carries the process message to report, and its
 * Message is that message's description.
 */
using System;
using Torderel.Connect.Contracts.Message;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Exceptions
{
    public class LugException : Exception
    {
        public LugException(ProcessMessage processMessage)
            : base(processMessage?.Description)
        {
            ProcessMessage = processMessage;
        }

        public ProcessMessage ProcessMessage { get; }
    }
}
