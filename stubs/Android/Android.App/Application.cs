// Stand-in for Android's android.app.Application: OnCreate/OnTerminate and the activity
// lifecycle callbacks, which every Activity's lifecycle methods call.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    /// <summary>
    /// The application object. Registered lifecycle callbacks are kept for the whole process, as
    /// there is one application per process.
    /// </summary>
    public class Application : Android.Content.Context
    {
        private static readonly List<IActivityLifecycleCallbacks> registered = new List<IActivityLifecycleCallbacks>();

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
        {
        }

        public virtual void OnCreate()
        {
        }

        public virtual void OnTerminate()
        {
        }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (registered)
            {
                registered.Add(callback);
            }
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (registered)
            {
                registered.Remove(callback);
            }
        }

        internal static IActivityLifecycleCallbacks[] RegisteredCallbacks()
        {
            lock (registered)
            {
                return registered.ToArray();
            }
        }

        /// <summary>
        /// Told about each activity's lifecycle steps.
        /// </summary>
        public interface IActivityLifecycleCallbacks
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);

            void OnActivityDestroyed(Activity activity);

            void OnActivityPaused(Activity activity);

            void OnActivityResumed(Activity activity);

            void OnActivitySaveInstanceState(Activity activity, Bundle outState);

            void OnActivityStarted(Activity activity);

            void OnActivityStopped(Activity activity);
        }
    }
}
