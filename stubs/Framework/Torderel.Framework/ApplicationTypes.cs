/*
 * Stand-in for the Connect service bus: the types of the application's assemblies, where the bus
 * finds business subjects and remote services. The *.dll files of the application folder that are
 * not loaded yet are loaded first, so that a host that only references the plug-ins finds theirs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Torderel.Framework
{
    public static class ApplicationTypes
    {
        /// <summary>The one concrete class that matches; throws KeyNotFoundException when none does, InvalidOperationException when several do.</summary>
        public static Type FindSingle(Func<Type, bool> match, string description)
        {
            LoadApplicationFolder();
            var found = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => !assembly.IsDynamic)
                .SelectMany(TypesOf)
                .Where(type => type.IsClass && !type.IsAbstract && match(type))
                .Distinct()
                .ToList();
            if (found.Count == 0)
            {
                throw new KeyNotFoundException("No " + description + " was found.");
            }

            if (found.Count > 1)
            {
                throw new InvalidOperationException("The " + description + " is found more than once: " + string.Join(", ", found.Select(type => type.AssemblyQualifiedName)));
            }

            return found[0];
        }

        private static void LoadApplicationFolder()
        {
            var loaded = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetName().Name), StringComparer.OrdinalIgnoreCase);
            foreach (var path in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
            {
                AssemblyName name;
                try
                {
                    name = AssemblyName.GetAssemblyName(path);
                }
                catch (BadImageFormatException)
                {
                    continue;
                }

                if (loaded.Add(name.Name))
                {
                    Assembly.LoadFrom(path);
                }
            }
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(type => type != null);
            }
        }
    }
}
