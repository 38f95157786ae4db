/*
 * Keeps the plugin's current-activity reference up to date across the app, so plugin code can
 * reach the activity in front. Registering for lifecycle callbacks in OnCreate makes the created,
 * started and resumed callbacks store each activity as it comes forward.
 */
using System;
using Android.App;
using Android.Runtime;

namespace InfiniteCaveMonoAndroid
{
    [Application]
    public class MainApplication: Application, Application.IActivityLifecycleCallbacks
    {
        /// <summary>
        /// Xamarin.Android needs this handle constructor to create an Application subclass from
        /// Java.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership transfer)
          :base(handle, transfer)
        {
        }

        public override void OnCreate()
        {
            base.OnCreate();

            RegisterActivityLifecycleCallbacks(this);
        }

        public override void OnTerminate()
        {
            base.OnTerminate();

            UnregisterActivityLifecycleCallbacks(this);
        }

        public void OnActivityCreated(Activity activity, Android.OS.Bundle savedInstanceState)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityDestroyed(Activity activity)
        {
            
        }

        public void OnActivityPaused(Activity activity)
        {
            
        }

        public void OnActivityResumed(Activity activity)
        {
            // Set again on resume, so the activity returning to the front replaces whatever was
            // stored before.
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivitySaveInstanceState(Activity activity, Android.OS.Bundle outState)
        {
            
        }

        public void OnActivityStarted(Activity activity)
        {
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = activity;
        }

        public void OnActivityStopped(Activity activity)
        {
            
        }
    }
}
