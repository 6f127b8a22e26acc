/*
 * Stand-in for the Connect service bus: finds a remote service by its contract and name among the
 * classes that carry [RemoteService] in the application's assemblies, and creates it.
 */
using System.Linq;

namespace Torderel.Framework.RemoteServiceModel
{
    public static class RemoteServices
    {
        public static TContract GetService<TContract>(string name) where TContract : class
        {
            var type = ApplicationTypes.FindSingle(
                candidate => candidate.GetCustomAttributes(typeof(RemoteServiceAttribute), false)
                    .Cast<RemoteServiceAttribute>()
                    .Any(service => service.ServiceContract == typeof(TContract) && service.Name == name),
                "remote service " + typeof(TContract).Name + " \"" + name + "\"");
            return (TContract)System.Activator.CreateInstance(type);
        }
    }
}
