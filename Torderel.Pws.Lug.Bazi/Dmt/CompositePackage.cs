/*
 * A composite package as the export selectors see it: its kind decides whether a client's rows are
 * selected at all.
 */
namespace Torderel.Pws.Lug.Bazi.Dmt
{
    public class CompositePackage
    {
        public CompositePackageType PackageType { get; set; }
    }
}
