// Stand-in for Xamarin's Android.App.ApplicationAttribute: marks the application class, which the
// host creates first.
using System;

namespace Android.App
{
    /// <summary>
    /// Marks the application class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
    }
}
