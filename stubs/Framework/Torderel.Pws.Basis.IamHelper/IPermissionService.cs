/*
 * Stand-in for the access-rights service: says whether the current user may use a component.
 */
namespace Torderel.Pws.Basis.IamHelper
{
    public interface IPermissionService
    {
        bool IsComponentAllowed(Component component);
    }
}
