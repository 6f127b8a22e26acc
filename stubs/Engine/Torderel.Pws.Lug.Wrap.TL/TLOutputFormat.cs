/*
 * Stand-in for the payroll engine's text layer: the output format of OFL texts and the program
 * variant's application short code (from the metadata file).
 */
using System;

namespace Torderel.Pws.Lug.Wrap.TL
{
    public sealed class TLOutputFormat : IDisposable
    {
        public enum EOutputFormatType
        {
            INTERNAL,
            OFL
        }

        /// <summary>The output device; every device renders the same OFL text in this stand-in.</summary>
        public enum EDevice
        {
            SCREEN,
            OFLINE,
            eDEV_OPTIONRIGHT
        }

        /// <summary>Internal and OFL text are the same for every data type here.</summary>
        public static TLOutputFormat CreateInstance(EOutputFormatType type) => new TLOutputFormat();

        public void Dispose()
        {
        }
    }

    public static class TLProgVariantenInfo
    {
        /// <summary>The application short code of the installed program variant.</summary>
        public static string LiefereAnwendungskuerzel() => LugEngine.Model.Program;
    }
}
