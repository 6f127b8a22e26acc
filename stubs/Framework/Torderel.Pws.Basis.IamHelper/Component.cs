/*
 * Stand-in for the access-rights service: a component of the program, named by its application
 * short code.
 */
namespace Torderel.Pws.Basis.IamHelper
{
    public sealed class Component
    {
        public Component(string applicationShortCode)
        {
            this.ApplicationShortCode = applicationShortCode;
        }

        public string ApplicationShortCode { get; }
    }
}
