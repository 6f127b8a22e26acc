/*
 * Collects the messages reported for one batch item and tracks whether any of them marks the item
 * as failed. Messages are stored as copies in the order they were added and are read back by
 * enumeration. IsSuccessful starts true and stays false for the life of the list once a Failure or
 * Error message arrives.
 */
using System.Collections;
using System.Collections.Generic;

using Torderel.Connect.Contracts.Message;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// Holds a list of messages for a specific entry in a batch request.
    /// </summary>
    internal class BatchRequestMessageList : IEnumerable<ProcessMessage>
    {
        /// <summary>
        /// The underlying messages
        /// </summary>
        private readonly IList<ProcessMessage> messages;

        /// <summary>
        /// Initializes a new instance of the <see cref="BatchRequestMessageList"/> class.
        /// </summary>
        /// <param name="batchIndex">The index of the batch request item.</param>
        public BatchRequestMessageList(int batchIndex)
        {
            // BatchIndex records which request item these messages belong to.
            this.BatchIndex = batchIndex;
            // An item with no messages, or only with messages of other severities, counts as
            // successful.
            this.IsSuccessful = true;
            this.messages = new List<ProcessMessage>();
        }

        /// <summary>
        /// Gets the index of the item in the batch request.
        /// </summary>
        /// <value>The request batch index (i.e. where the message originates from).</value>
        public int BatchIndex { get; }

        /// <summary>
        /// Gets a value indicating whether a message was added that would indicate a failure for the request item.
        /// </summary>
        /// <value><c>true</c> if the request item was not considered a failure; <c>false</c> otherwise.</value>
        public bool IsSuccessful { get; private set; }

        /// <summary>
        /// Gets the enumerator.
        /// </summary>
        /// <returns>An enumerator over this list.</returns>
        public IEnumerator<ProcessMessage> GetEnumerator()
        {
            // Enumeration yields the stored copies in the order AddMessage added them.
            return this.messages.GetEnumerator();
        }

        /// <summary>
        /// Returns an enumerator that iterates through a collection.
        /// </summary>
        /// <returns>
        /// An <see cref="T:System.Collections.IEnumerator"></see> object that can be used to iterate through the collection.
        /// </returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// Adds a message to this list.
        /// </summary>
        /// <param name="message">The message to add.</param>
        public void AddMessage(ProcessMessage message)
        {
            // A null message is ignored and leaves IsSuccessful unchanged.
            if (message == null)
            {
                return;
            }

            // Nothing ever sets the flag back to true, so a single error among many warnings still
            // marks the item as failed.
            if (message.Severity == Severity.Failure || message.Severity == Severity.Error)
            {
                this.IsSuccessful = false;
            }

            // A new ProcessMessage is stored instead of the caller's object, so later changes to
            // that object do not show up here. Only these six properties are carried over.
            messages.Add(
                new ProcessMessage
                {
                    Severity = message.Severity,
                    Description = message.Description,
                    InternalInformation = message.InternalInformation,
                    Reason = message.Reason,
                    Id = message.Id,
                    HelpLink = message.HelpLink
                });
        }
    }
}
