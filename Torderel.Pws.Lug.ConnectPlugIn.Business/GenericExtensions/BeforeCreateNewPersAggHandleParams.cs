/*
 * Carries the arguments of the BeforeCreateNewPersAggHandle hook in one object: the filter, the
 * parent handle and the Attriplex string, all as public, writable fields.
 */
using Torderel.Connect.Contracts.ServiceBus;
using Torderel.Framework.ServiceBus;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts;
using Torderel.Pws.Lug.ConnectPlugIn.Contracts.Business;
using Torderel.Pws.Lug.ConnectPlugIn.Business.DataProviders;
using Torderel.Pws.Lug.Wrap.CIEL;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
    internal sealed class BeforeCreateNewPersAggHandleParams
    {
        public CDLCIEL_ResultsetFilter PersAggFilter;
        public CDLCIEL_HandleAggHandle ParentHandle;
        public string Attriplex;
    }
}
