/*
 * Hands progress (a fraction of the whole run and a text) on to the caller's progress updater; a
 * missing updater makes every report a no-op. An import finds its proxy in the work item's state
 * under StateKey.
 */
using System;

namespace Torderel.Pws.Lug.Bazi.Data
{
    internal class ProgressProxy
    {
        internal const string StateKey = "__Progress__";

        private readonly Action<float, string> progressBarUpdater;

        public ProgressProxy(Action<float, string> progressBarUpdater)
        {
            this.progressBarUpdater = progressBarUpdater;
        }

        public void Advance(float fraction, string message)
        {
            this.progressBarUpdater?.Invoke(fraction, message);
        }
    }
}
