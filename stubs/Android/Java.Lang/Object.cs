// Stand-in for Xamarin's Java.Lang.Object, the base of every bound Java class: here it wraps no
// Java object, and Dispose only lets subclasses note that they were released.
using System;

namespace Java.Lang
{
    /// <summary>
    /// Base class of the stand-in Java objects. Dispose calls Dispose(true) once.
    /// </summary>
    public class Object : IDisposable
    {
        private bool disposed;

        public Object()
        {
        }

        public void Dispose()
        {
            if (!disposed)
            {
                disposed = true;
                Dispose(true);
            }

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
