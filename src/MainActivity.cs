/*
 * Runs a MonoGame game on Android inside one activity. It also offers static entry points that
 * game code calls to show or remove a banner ad, ask for a leaderboard name or a sign-in, open a
 * web page and close the app. OnCreate wraps the game's view in a FrameLayout, stores the activity
 * in a static field, and turns on immersive fullscreen. It then sets up ads and a
 * GooglePlayHelper, and only then starts the game. While a banner is shown, its height is copied
 * into InfiniteCaveGame.AdSize; removing the banner resets that value to 0. Activity results go
 * first to GooglePlayHelper, then to the base class, then to the billing plugin.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Support.V4.Content;

using Microsoft.Xna.Framework;
using Microsoft.AppCenter.Crashes;
using Microsoft.AppCenter.Analytics;

using Android.Gms.Ads;
using Android.Gms.Common.Apis;

using Plugin.InAppBilling;
using InfiniteCaveMonoAndroid;
using Newtonsoft.Json;

namespace InfiniteCave
{
	/// <summary>
	/// Turns a Java result callback into a call to GooglePlayHelper.SaveGameDescriptionsCallback.
	/// The list given at construction is passed along with the result.
	/// </summary>
	internal class GooglePlaySaveGameDescriptionsCallback : Java.Lang.Object, IResultCallback
	{
		private GooglePlayHelper helper;
		private List<SaveGameDescription> saveGameDescriptions;

        public GooglePlaySaveGameDescriptionsCallback(GooglePlayHelper helper, List<SaveGameDescription> saveGameDescriptions)
		{
            this.helper = helper;
            this.saveGameDescriptions = saveGameDescriptions;
		}

		public void OnResult(Java.Lang.Object result)
		{
			helper.SaveGameDescriptionsCallback(result, saveGameDescriptions);
		}
	}

    /// <summary>
    /// Sends a save-game result to GooglePlayHelper.SaveGameCallback. The metadata and delete flag
    /// are fixed when the callback is created, and delete defaults to false.
    /// </summary>
    internal class GooglePlaySaveGameCallback : Java.Lang.Object, IResultCallback
    {
        private GooglePlayHelper helper;
        private GoogleSaveGameMetadata saveGame;
        private Boolean delete;

        public GooglePlaySaveGameCallback(GooglePlayHelper helper, GoogleSaveGameMetadata saveGame, Boolean delete = false)
        {
            this.helper = helper;
            this.saveGame = saveGame;
            this.delete = delete;
        }

        public void OnResult(Java.Lang.Object result)
        {
            helper.SaveGameCallback(result, saveGame, delete);
        }
    }

	/// <summary>
	/// Orientation and screen-size changes are listed as handled config changes, so rotating the
	/// device does not recreate the activity. OnCreate and game setup therefore do not run again on
	/// rotation.
	/// </summary>
	[Activity(Label = "Infinite Cave",
		MainLauncher = true,
		Icon = "@drawable/icon",
		Theme = "@style/Theme.Splash",
		AlwaysRetainTaskState = true,
		LaunchMode = Android.Content.PM.LaunchMode.SingleInstance,
		ScreenOrientation = Android.Content.PM.ScreenOrientation.FullUser,
        ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
	public class InfiniteCaveActivity : AndroidGameActivity
    {
        /// <summary>
        /// Set in OnCreate. If another instance is created later, the statics point to the newest
        /// activity.
        /// </summary>
        private static InfiniteCaveActivity _instance;
        private TextView tv;
        private LinearLayout bannerLayout;
        private FrameLayout frameLayout;
        private AdView bannerAd;
        private GooglePlayHelper googlePlayHelper;
        private const string bannerID = "ca-app-pub-0000000000000000/0000000000";
        private const string testID = "ca-app-pub-3940256099942544/6300978111"; // Banner test ad id
        /// <summary>
        /// Holds the open sign-in dialog so ShowSignInPopup won't stack a second one. It is set
        /// back to null on Cancel and when the button is clicked.
        /// </summary>
        private AlertDialog signInDialog;

        /// <summary>
        /// Null whenever no banner is present; BannerAdListener checks for this before reading the
        /// height.
        /// </summary>
        public static AdView BannerAd
        {
            get
            {
                return _instance.bannerAd;
            }
        }

        public static GooglePlayHelper GooglePlayHelper
        {
            get
            {
                return _instance.googlePlayHelper;
            }
        }

		protected override void OnCreate(Bundle bundle)
		{
            // Started before base.OnCreate, so anything that fails later in setup falls under App
            // Center crash reporting.
            Microsoft.AppCenter.AppCenter.Start("APP_CENTER_SECRET", typeof(Analytics), typeof(Crashes));
            // A crash is written to LittleWatson.txt; the next start sends it (LoadContent).
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => LittleWatson.ReportException(e.ExceptionObject as Exception, "UnhandledException");
            base.OnCreate(bundle);

            InfiniteCaveGame game = new InfiniteCaveGame();

            frameLayout = new FrameLayout(this);

            // The game's Services container supplies its Android View. It is added as the frame's
            // first child, so the banner layout added later is drawn on top of it.
            frameLayout.AddView((View)(game.Services.GetService(typeof(View))));
            SetContentView(frameLayout);
            // Every static member here reads _instance, so none of them may run before this
            // assignment. game.Run() comes last, once everything below is set up.
            _instance = this;

            View decorView = _instance.Window.DecorView;
            tv = new EditText(_instance) { ImeOptions = Android.Views.InputMethods.ImeAction.Search };

            View gameView = (View)(game.Services.GetService(typeof(View)));
            // Hides the status and navigation bars. With ImmersiveSticky, a swipe shows them only
            // for a moment. The listener below puts the flags back whenever the system changes
            // visibility.
            gameView.SystemUiVisibility = (StatusBarVisibility)(SystemUiFlags.Fullscreen |
                                                                SystemUiFlags.HideNavigation |
                                                                SystemUiFlags.ImmersiveSticky);
            gameView.SetOnSystemUiVisibilityChangeListener(new UiVisibilityChangeListener(gameView));

            MobileAds.Initialize(this, "ADMOB_APP_ID");

            googlePlayHelper = new GooglePlayHelper(this);

            googlePlayHelper.Initialize();
            // Runs last, after ads and the helper exist. Game code that calls the static members
            // from here on finds everything in place.
            game.Run();
        }

        public static void CreateBannerAd()
        {
            _instance._CreateBannerAd();
        }

        public static void HideBannerAd()
        {
            _instance._HideBannerAd();
        }

        /// <summary>
        /// Builds a banner only when none exists, so calling this while one is shown does nothing.
        /// A horizontal, top-centered LinearLayout puts a SmartBanner across the top of the game
        /// view.
        /// </summary>
        private void _CreateBannerAd()
        {
            if (bannerLayout == null)
            {
                _HideBannerAd();

                bannerLayout = new LinearLayout(this);
                bannerLayout.Orientation = Orientation.Horizontal;
                bannerLayout.SetGravity(GravityFlags.Top | GravityFlags.CenterHorizontal);

                bannerAd = new AdView(this);
                bannerAd.AdSize = AdSize.SmartBanner;
                bannerAd.AdUnitId = bannerID;
                bannerLayout.AddView(bannerAd);

                frameLayout.AddView(bannerLayout);

                bannerAd.SetBackgroundColor(Android.Graphics.Color.Transparent);

                AdRequest adRequest = new AdRequest.Builder().Build();
                bannerAd.LoadAd(adRequest);

                // When the ad loads, this listener writes the banner's height into
                // InfiniteCaveGame.AdSize.
                bannerAd.AdListener = new BannerAdListener();
            }
        }

        /// <summary>
        /// Undoes _CreateBannerAd. It resets AdSize to 0, detaches both views, disposes their Java
        /// peers and nulls both fields, so the next create call builds a new banner.
        /// </summary>
        private void _HideBannerAd()
        {
            if (bannerLayout != null)
            {
                InfiniteCaveGame.AdSize = 0;

                frameLayout.RemoveView(bannerLayout);
                bannerLayout.RemoveView(bannerAd);

                bannerAd.Dispose();
                bannerAd = null;

                bannerLayout.Dispose();
                bannerLayout = null;
            }
        }

        /// <summary>
        /// The banner follows the activity's resume and pause. It is null when no banner is shown.
        /// </summary>
        protected override void OnResume()
        {
            if (bannerAd != null)
            {
                bannerAd.Resume();
            }

            base.OnResume();
        }

        protected override void OnPause()
        {
            if (bannerAd != null)
            {
                bannerAd.Pause();
            }

            base.OnPause();
        }

        /// <summary>
        /// Acts on the window's decor view, not on the game view whose immersive flags were set in
        /// OnCreate.
        /// </summary>
        public static void HideSystemUI()
        {
            _instance.Window.DecorView.SystemUiVisibility = StatusBarVisibility.Hidden;
        }

        /// <summary>
        /// Shows a note and an EditText filled with the current name. OK passes the raw text to the
        /// callback. Cancel never calls it.
        /// </summary>
        public static void ShowLeaderboardPopup(string oldLeaderboardName, Action<string> callback)
        {
            var builder = new AlertDialog.Builder(_instance);
            builder.SetTitle("Choose a Leaderboard Name");
            LinearLayout layout = new LinearLayout(_instance);
            layout.Orientation = Orientation.Vertical;
            layout.SetPadding(10, 5, 10, 5);
            TextView info = new TextView(_instance);
            info.SetText("Offensive names will be removed from the leaderboard. Max 16 characters.", TextView.BufferType.Spannable);
            info.SetTextSize(ComplexUnitType.Pt, 8f);
            info.SetPadding(0, 0, 0, 10);
            layout.AddView(info);
            EditText input = new EditText(_instance);
            input.SetRawInputType(InputTypes.ClassText);
            input.Text = oldLeaderboardName;
            layout.AddView(input);
            builder.SetView(layout);

            builder.SetPositiveButton("OK", delegate
            {
                callback(input.Text);
            });

            builder.SetNegativeButton("Cancel", delegate { });

            builder.Show();
        }

        /// <summary>
        /// Opens only when no sign-in dialog exists or the stored one is no longer showing. The
        /// icon is drawn at 50x50, and 50 is added to the right padding to offset it.
        /// </summary>
        public static void ShowSignInPopup(Action callback)
        {
            if ((_instance.signInDialog == null) || (!_instance.signInDialog.IsShowing))
            {
                var builder = new AlertDialog.Builder(_instance);

                Button btn = new Button(_instance);
                btn.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
                btn.Text = "Sign in with Google";
                Drawable googleIcon = ContextCompat.GetDrawable(_instance, Resource.Mipmap.ic_google_plus__colored);
                googleIcon.SetBounds(0, 0, 50, 50);
                btn.SetPadding(btn.PaddingLeft, btn.PaddingTop, btn.PaddingRight + 50, btn.PaddingBottom);
                btn.SetCompoundDrawables(googleIcon, null, null, null);

                // The dialog is dismissed and its field cleared before the callback runs. If the
                // callback asks for sign-in again, the check above then passes.
                SignInClickListener action = new SignInClickListener(() => { if (_instance.signInDialog != null) { _instance.signInDialog.Dismiss(); _instance.signInDialog = null; } callback(); });
                btn.SetOnClickListener(action);

                builder.SetView(btn);
                builder.SetNegativeButton("Cancel", delegate { _instance.signInDialog = null; });
                _instance.signInDialog = builder.Show();
            }
        }

        /// <summary>
        /// Opens the address with ACTION_VIEW and request code 0. Its result comes back through
        /// OnActivityResult like any other.
        /// </summary>
        public static void OpenWebsite()
        {
            Intent i = new Intent(Intent.ActionView, Android.Net.Uri.Parse("http://game-website.example"));
            _instance.StartActivityForResult(i, 0);
        }
        
        public static void CloseApp()
        {
            _instance.Finish();
        }

        /// <summary>
        /// Every result is passed on whatever its request code. The helper is skipped only if it
        /// was never created.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (googlePlayHelper != null)
            {
                googlePlayHelper.OnActivityResult(requestCode, resultCode, data);
            }
            base.OnActivityResult(requestCode, resultCode, data);

            InAppBillingImplementation.HandleActivityResult(requestCode, resultCode, data);
        }
	}

    /// <summary>
    /// Keeps the game view in immersive fullscreen after the system shows the bars.
    /// </summary>
    public class UiVisibilityChangeListener : Java.Lang.Object, View.IOnSystemUiVisibilityChangeListener
    {
        private View targetView;

        public UiVisibilityChangeListener(View v)
        {
            targetView = v;
        }

        public void OnSystemUiVisibilityChange(StatusBarVisibility v)
        {
            // The value written is ImmersiveSticky, which never equals the compared Immersive set.
            // So each change notification writes the flags again.
            if (targetView.SystemUiVisibility != (StatusBarVisibility)(SystemUiFlags.Immersive | SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation))
            {
                targetView.SystemUiVisibility =
                    (StatusBarVisibility)(SystemUiFlags.Fullscreen |
                                          SystemUiFlags.HideNavigation |
                                          SystemUiFlags.ImmersiveSticky);
            }
        }
    }

    /// <summary>
    /// On load, copies the banner view's height in pixels into InfiniteCaveGame.AdSize. This is
    /// skipped if the banner was removed in the meantime.
    /// </summary>
    public class BannerAdListener : AdListener
    {
        public override void OnAdLoaded()
        {
            if (InfiniteCaveActivity.BannerAd != null)
            {
                InfiniteCaveGame.AdSize = InfiniteCaveActivity.BannerAd.Height;
            }
        }
    }

    /// <summary>
    /// Wraps a C# Action as a Java click listener and runs it on every click.
    /// </summary>
    internal class SignInClickListener : Java.Lang.Object, View.IOnClickListener
    {
        private Action action;

        public SignInClickListener(Action action)
        {
            this.action = action;
        }
        public void OnClick(View view)
        {
            action();
        }
    }
}
