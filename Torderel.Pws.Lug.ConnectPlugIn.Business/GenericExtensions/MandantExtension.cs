/*
 * Selects clients by number: a non-empty filter id becomes an MDT_Nr equality condition, and an
 * empty or null id yields an empty filter. The default filter callback is never invoked.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business.GenericExtensions
{
	using System.Globalization;

	using Torderel.Pws.Lug.Wrap.CIEL;

	sealed class MandantExtension : PersAggExtensionBase
	{
		public override int ClassId => (int)ClassID.MANDANT;

		public override string CreateSelectFilter(RequestContext requestContext, string filterId, System.Func<string> defaultCreateFilter)
		{
			if (!string.IsNullOrEmpty(filterId))
			{
				return string.Format(
					CultureInfo.InvariantCulture,
					"(MDT_Nr = '{0}')",
					filterId);
			}

			return string.Empty;
		}
	}
}
