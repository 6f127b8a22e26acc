/*
 * Holds a CDlPsStammdatenProtOBHook that is created in the constructor from an Aenderungsquelle
 * with the value CRW, and releases it through the standard dispose pattern. The hook lives from
 * construction until Dispose, so wrap an instance in a using block to release it.
 */
using Torderel.Pws.Lug.Wrap.DT;
using Torderel.Pws.Lug.Wrap.PS;
using System;

namespace Torderel.Pws.Lug.ConnectPlugIn.Business
{
    /// <summary>
    /// Used for storage operations.
    /// </summary>
    internal class BaseDataProtocolHandler : IDisposable
    {
        /// <summary>
        /// Used for protocol entry creation.
        /// </summary>
        private CDlPsStammdatenProtOBHook baseDataProtHook;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseDataProtocolHandler"/> class.
        /// </summary>
        public BaseDataProtocolHandler()
        {
            // The source is disposed as soon as the hook has been created, so the hook is the only
            // object this instance keeps.
            using (Aenderungsquelle source = Aenderungsquelle.CreateInstance(Aenderungsquelle.EValues.CRW))
            {
                baseDataProtHook = CDlPsStammdatenProtOBHook.CreateInstance(source);
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">Indicates whether the instance is disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The null check and the reset below make a second Dispose call do nothing.
            if (disposing && this.baseDataProtHook != null)
            {
                this.baseDataProtHook.Dispose();
                this.baseDataProtHook = null;
            }
        }
    }
}
