/*
 * Applies the object-id filter of UseObjectIdAsIdPersAggExtensionBase to persistent aggregations
 * with class id 921.
 */
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class AusbildungsverhaeltnisseExtension : UseObjectIdAsIdPersAggExtensionBase
    {
        /// <summary>
        /// Gets the class id.
        /// </summary>
        /// <value>The class id.</value>
        public override int ClassId
        {
            get { return 921; }
        }
    }
}
