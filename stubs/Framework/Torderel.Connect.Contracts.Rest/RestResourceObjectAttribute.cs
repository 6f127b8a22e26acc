/*
 * Stand-in for the Connect service bus: names the REST resource that a type stands for in one
 * version of one API; the host maps the segments of a route onto types with it.
 */
using System;

namespace Torderel.Connect.Contracts.Rest
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RestResourceObjectAttribute : Attribute
    {
        public RestResourceObjectAttribute(string api, string version, string name)
        {
            Api = api;
            Version = version;
            Name = name;
        }

        public string Api { get; }

        public string Version { get; }

        public string Name { get; }
    }
}
