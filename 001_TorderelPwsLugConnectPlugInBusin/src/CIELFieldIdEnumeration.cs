/*
 * Field ids of the payroll engine's CIEL interface that the plug-in names.
 */
namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    internal enum CIELFieldIdEnumeration
    {
        /// <summary>The source (id) of an hourly wage.</summary>
        EKfdurchS = 6097
    }
}
