// Stand-in for the Android system's start of the app: creates the [Application] class and the
// [Activity(MainLauncher = true)] class of the game assembly and takes the activity through its
// lifecycle.
using System;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Runtime;

namespace AndroidHost
{
    /// <summary>
    /// Starts the game as Android would: Application.OnCreate, then the activity's OnCreate,
    /// OnStart and OnResume, and OnPause, OnStop and OnDestroy once the game window has closed.
    /// </summary>
    public static class Program
    {
        private const string GameAssemblyName = "InfiniteCave";

        public static int Main(string[] args)
        {
            Type[] types = LoadableTypes(Assembly.Load(new AssemblyName(GameAssemblyName)));

            Type applicationType = types.FirstOrDefault(t => typeof(Application).IsAssignableFrom(t) && t.GetCustomAttribute<ApplicationAttribute>() != null);
            Type activityType = types.FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t) && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);

            if (activityType == null)
            {
                Console.Error.WriteLine(GameAssemblyName + " has no [Activity(MainLauncher = true)] class.");
                return 1;
            }

            // Android makes the application first; without an [Application] class it uses a plain
            // one, which does nothing here.
            if (applicationType != null)
            {
                Application application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                application.OnCreate();
            }

            Activity activity = (Activity)Activator.CreateInstance(activityType);

            // On DesktopGL, game.Run() inside OnCreate returns only when the window closes. OnStart
            // and OnResume are therefore queued for the game's thread: they run in the game's
            // first Update, once the game is running, as they would follow OnCreate on Android.
            bool started = false;
            activity.RunOnUiThread(delegate
            {
                activity.PerformStart();
                activity.PerformResume();
                started = true;
            });

            activity.PerformCreate(null);

            // The window has closed.
            if (started)
            {
                activity.PerformPause();
                activity.PerformStop();
            }

            activity.PerformDestroy();
            return 0;
        }

        /// <summary>
        /// The assembly's types, leaving out any that cannot be loaded.
        /// </summary>
        private static Type[] LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }
    }
}
