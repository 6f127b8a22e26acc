/*
 * Stand-in for the framework's argument guard: throws ArgumentNullException for a null argument.
 */
using System;

namespace Torderel.Framework.Diagnostics
{
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
