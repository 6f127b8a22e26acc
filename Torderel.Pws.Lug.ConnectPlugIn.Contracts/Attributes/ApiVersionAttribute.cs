/*
 * Marks a class with an API version number; the attribute may appear only once per class and
 * accepts any int without a check.
 */
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Contracts.Attributes
{
    [CLSCompliant(false)]
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ApiVersionAttribute : Attribute
    {
        public ApiVersionAttribute(int version)
        {
            Version = version;
        }

        public int Version { get; }
    }
}
