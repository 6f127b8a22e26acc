/*
 * On creation requests, gives each new Festbeabzug handle a history id right after the handle is
 * created.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	using Torderel.Pws.Lug.Wrap.CIEL;

	sealed class FestbeabzugExtension : PersAggExtensionBase
	{
		public override int ClassId => (int)ClassID.FESTBEABZUG;

		public override void AfterCreateNewPersAggHandle(RequestContext requestContext, CDLCIEL_HandleAggHandle handle)
		{
			// The check uses exact equality, so a mode that combines Create with other flags does
			// not trigger history-id creation.
			if (requestContext.RequestMode == RequestModes.Create)
			{
				// The reinterpreted handle wrapper is disposed at the end of the using block once
				// the id is created.
				using (var festbeabzug = CIEL_HandleAggHandle_Festbe_abzug.ReinterpretCast(handle))
				{
					festbeabzug.CreateHistId();
				}
			}
		}
	}
}
