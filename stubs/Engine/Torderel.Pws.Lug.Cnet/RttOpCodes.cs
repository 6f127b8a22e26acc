/*
 * Stand-in for the payroll engine's real-time tracing op codes of the connect plug-in.
 */
namespace Torderel.Pws.Lug.Cnet
{
    public static class RttOpCodes
    {
        public static class LugConnectPlugInComponent
        {
            public static class LugConnectPlugInBusinessModule
            {
                public const int ExecuteBusinessSubject = 0x4C430101;
            }
        }
    }
}
