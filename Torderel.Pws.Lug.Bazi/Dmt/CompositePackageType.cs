/*
 * The kinds of composite package: a client's own data, the chancery's data (imported once per
 * import run) and data shared by all clients.
 */
namespace Torderel.Pws.Lug.Bazi.Dmt
{
    public enum CompositePackageType
    {
        ClientData,
        ChanceryData,
        SharedData,
    }
}
