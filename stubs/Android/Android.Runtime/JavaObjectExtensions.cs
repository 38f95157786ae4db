// Stand-in for Xamarin's Android.Runtime.Extensions.JavaCast: with no Java peer, a cast is a plain
// .NET cast of the same object.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// JavaCast for the stand-in objects.
    /// </summary>
    public static class JavaObjectExtensions
    {
        /// <summary>
        /// Returns the object as TResult, or null for null. Throws InvalidCastException when the
        /// object does not implement TResult.
        /// </summary>
        public static TResult JavaCast<TResult>(this Java.Lang.Object instance) where TResult : class
        {
            if (instance == null)
            {
                return null;
            }

            return (TResult)(object)instance;
        }
    }
}
