/*
 * The real-time tracing op codes of the Bazi component, one nested class per module.
 */
namespace Torderel.Pws.Lug.Bazi
{
    internal static class BaziComponent
    {
        private const int Component = 0x4200;

        public static class FacadeModule
        {
            private const int Module = Component + 0x10;

            public const int Stream = Module + 1;
        }
    }
}
