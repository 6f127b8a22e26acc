namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business
{
    using System;
    using Torderel.Connect.Contracts;
    using Torderel.Framework.ServiceBus;
    using System.Runtime.Serialization;
    
    /// <summary>
    /// Base class for classes which represent batch-operations.
    /// </summary>
    [DsbKnownType]
    [Serializable]
    [CLSCompliant(false)]
    [DataContract]
    public class BatchObjectBase : ServiceBusObject
    {
        /// <summary>
        /// The name of the list property that each batch type declares with its own element type.
        /// </summary>
        public const string BatchList = nameof(BatchList);
    }
}
