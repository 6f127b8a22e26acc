/*
 * Carries the state of one batch request: which batch item is being processed, how many items
 * there are, and message lists for each item that are created on demand. Callers set
 * BatchObjectIndex before they report a message. AddMessageForBatchListElement then files the
 * message under that index in MessagesPerBatchListElement.
 */
using System.Collections.Generic;

using Torderel.Connect.Contracts.Message;
using Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// Contextual settings and Attributes of a plugIn Batch request.
    /// Use this class to hold any relevant Attributes during a batch request.
    /// </summary>
    internal class BatchRequestContext : RequestContextBase
    {
        /// <summary>
        /// Gets the reusable business objects.
        /// </summary>
        /// <value>
        /// The reusable business objects.
        /// </value>
        public BusinessObjectHierarchyElement[] ReusableBusinessObjects { get; } = new BusinessObjectHierarchyElement[4];
        /// <summary>
        /// Initializes a new instance of the <see cref="BatchRequestContext"/> class.
        /// </summary>
        public BatchRequestContext()
        {
            // The facade is given this context instance itself, so it is created together with the
            // context.
            this.ExtensionsFacade = new GenericExtensionsFacade(this);
            this.MessagesPerBatchListElement = new Dictionary<int, BatchRequestMessageList>();
        }

        /// <summary>
        /// Gets or sets the index of the current batch element.
        /// </summary>
        /// <value>The index of the current batch element; -1 if unknown.</value>
        public int BatchObjectIndex { get; set; } = -1;

        /// <summary>
        /// Gets or sets the size of the batch list.
        /// </summary>
        /// <value>
        /// The size of the batch list.
        /// </value>
        public int BatchListSize { get; set; }

        /// <summary>
        /// Gets the batch messages to send out.
        /// </summary>
        /// <value>
        /// The batch messages.
        /// </value>
        public IDictionary<int, BatchRequestMessageList> MessagesPerBatchListElement { get; }

        /// <summary>
        /// Adds a message to this request list.
        /// </summary>
        /// <param name="message">The message to add.</param>
        public void AddMessageForBatchListElement(ProcessMessage message)
        {
            // Null messages and negative indexes such as -1 are dropped without an error.
            if (message == null || this.BatchObjectIndex < 0)
            {
                return;
            }

            // One list per index is created lazily. With BatchObjectIndex 2, the first message
            // creates a BatchRequestMessageList with BatchIndex 2 and stores it under key 2, and
            // later messages for index 2 reuse that list.
            BatchRequestMessageList messageList;
            if (!this.MessagesPerBatchListElement.TryGetValue(this.BatchObjectIndex, out messageList))
            {
                messageList = new BatchRequestMessageList(this.BatchObjectIndex);
                this.MessagesPerBatchListElement.Add(this.BatchObjectIndex, messageList);
            }

            // The list stores its own copy of the message and updates its success flag.
            messageList.AddMessage(message);
        }
    }
}
