/*
 * Registers VocationalTraining with UseObjectIdAsIdBusinessObjectExtensionBase; every other
 * behaviour comes from that base class.
 */
using System;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class VocationalTrainingExtension : UseObjectIdAsIdBusinessObjectExtensionBase
    {
        /// <summary>
        /// Gets the type of the business object.
        /// </summary>
        /// <value>The type of the business object.</value>
        public override Type BusinessObjectType
        {
            get { return typeof(VocationalTraining); }
        }
    }
}
