// Stand-in for Android's android.app.Activity: lifecycle methods that tell the registered
// Application.IActivityLifecycleCallbacks, a content view, a window, RunOnUiThread on the game's
// thread, a browser intent that prints its address, and Finish, which closes the game's window.
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>
    /// An activity. The host calls the Perform methods in the order Android would; the protected
    /// On methods are what the game overrides.
    /// </summary>
    public class Activity : Context
    {
        private Window window;

        public Activity()
        {
        }

        /// <summary>
        /// The window; its DecorView is a plain view.
        /// </summary>
        public Window Window
        {
            get
            {
                if (window == null)
                {
                    window = new Window();
                }

                return window;
            }
        }

        /// <summary>
        /// Set by Finish.
        /// </summary>
        public bool IsFinishing { get; private set; }

        internal View ContentView { get; private set; }

        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
        }

        public void PerformStart()
        {
            OnStart();
        }

        public void PerformResume()
        {
            OnResume();
        }

        public void PerformPause()
        {
            OnPause();
        }

        public void PerformStop()
        {
            OnStop();
        }

        public void PerformDestroy()
        {
            OnDestroy();
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
            foreach (Application.IActivityLifecycleCallbacks callbacks in Application.RegisteredCallbacks())
            {
                callbacks.OnActivityCreated(this, savedInstanceState);
            }
        }

        protected virtual void OnStart()
        {
            foreach (Application.IActivityLifecycleCallbacks callbacks in Application.RegisteredCallbacks())
            {
                callbacks.OnActivityStarted(this);
            }
        }

        protected virtual void OnResume()
        {
            foreach (Application.IActivityLifecycleCallbacks callbacks in Application.RegisteredCallbacks())
            {
                callbacks.OnActivityResumed(this);
            }
        }

        protected virtual void OnPause()
        {
            foreach (Application.IActivityLifecycleCallbacks callbacks in Application.RegisteredCallbacks())
            {
                callbacks.OnActivityPaused(this);
            }
        }

        protected virtual void OnStop()
        {
            foreach (Application.IActivityLifecycleCallbacks callbacks in Application.RegisteredCallbacks())
            {
                callbacks.OnActivityStopped(this);
            }
        }

        protected virtual void OnDestroy()
        {
            foreach (Application.IActivityLifecycleCallbacks callbacks in Application.RegisteredCallbacks())
            {
                callbacks.OnActivityDestroyed(this);
            }
        }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
        }

        public void SetContentView(View view)
        {
            ContentView = view;
        }

        /// <summary>
        /// A view intent prints "Open address" on standard output; no result comes back.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            if (intent != null && intent.Action == Intent.ActionView && intent.Data != null)
            {
                Console.Out.WriteLine("Open " + intent.Data);
            }
        }

        /// <summary>
        /// Finishing the activity ends the app: the game's window closes, and the host then takes
        /// the activity through OnPause, OnStop and OnDestroy.
        /// </summary>
        public void Finish()
        {
            IsFinishing = true;
            Microsoft.Xna.Framework.GameThread.ExitGame();
        }

        /// <summary>
        /// Runs the action at once when called on the game's thread, otherwise queues it for the
        /// game's next Update.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            Microsoft.Xna.Framework.GameThread.RunOrPost(action);
        }
    }
}
