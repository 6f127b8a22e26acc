/*
 * Stand-in for the payroll engine's master-data protocol: while a hook is alive, every object
 * saved into the data path is tagged with the hook's change source.
 */
using System;
using Torderel.Pws.Lug.Wrap.DT;

namespace Torderel.Pws.Lug.Wrap.PS
{
    public sealed class CDlPsStammdatenProtOBHook : IDisposable
    {
        private readonly string previous;
        private bool disposed;

        private CDlPsStammdatenProtOBHook(Aenderungsquelle source)
        {
            previous = LugEngine.ChangeSource;
            LugEngine.ChangeSource = source.Value.ToString();
        }

        public static CDlPsStammdatenProtOBHook CreateInstance(Aenderungsquelle source) => new CDlPsStammdatenProtOBHook(source);

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                LugEngine.ChangeSource = previous;
            }
        }
    }
}
