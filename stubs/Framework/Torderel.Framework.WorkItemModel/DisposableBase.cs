/*
 * Stand-in for the framework's disposable base: Dispose runs Dispose(true) once, however often it
 * is called.
 */
using System;

namespace Torderel.Framework.WorkItemModel
{
    public abstract class DisposableBase : IDisposable
    {
        private bool disposed;

        public void Dispose()
        {
            if (this.disposed)
            {
                return;
            }

            this.disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
