// Stand-in for Android's android.view.View: holds its state (system UI flags, padding, layout
// parameters, background colour, height, listeners); nothing is drawn.
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// A view. Constructing one with a context also gives the running game its View service and
    /// game-thread queue (see GameThread.AttachToCurrentGame).
    /// </summary>
    public class View : Java.Lang.Object
    {
        private IOnClickListener clickListener;

        public View(Context context)
        {
            Microsoft.Xna.Framework.GameThread.AttachToCurrentGame();
        }

        /// <summary>
        /// For views the stand-ins make themselves (the game's view, a window's decor view).
        /// </summary>
        internal View()
        {
        }

        /// <summary>
        /// Stored only: no listener is told, since nothing on the desktop changes these flags.
        /// </summary>
        public StatusBarVisibility SystemUiVisibility { get; set; }

        /// <summary>
        /// 0 until something gives the view a size (a loaded banner).
        /// </summary>
        public int Height { get; internal set; }

        public int PaddingLeft { get; private set; }

        public int PaddingTop { get; private set; }

        public int PaddingRight { get; private set; }

        public int PaddingBottom { get; private set; }

        public ViewGroup.LayoutParams LayoutParameters { get; set; }

        internal Android.Graphics.Color BackgroundColor { get; private set; }

        internal IOnSystemUiVisibilityChangeListener SystemUiVisibilityChangeListener { get; private set; }

        internal bool HasClickListener
        {
            get { return clickListener != null; }
        }

        public void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
        }

        public void SetBackgroundColor(Android.Graphics.Color color)
        {
            BackgroundColor = color;
        }

        public void SetOnClickListener(IOnClickListener l)
        {
            clickListener = l;
        }

        public void SetOnSystemUiVisibilityChangeListener(IOnSystemUiVisibilityChangeListener l)
        {
            SystemUiVisibilityChangeListener = l;
        }

        /// <summary>
        /// Tells the click listener, as a tap would.
        /// </summary>
        internal void PerformClick()
        {
            if (clickListener != null)
            {
                clickListener.OnClick(this);
            }
        }

        /// <summary>
        /// Told when the view is clicked.
        /// </summary>
        public interface IOnClickListener
        {
            void OnClick(View v);
        }

        /// <summary>
        /// Told when the system UI visibility changes.
        /// </summary>
        public interface IOnSystemUiVisibilityChangeListener
        {
            void OnSystemUiVisibilityChange(StatusBarVisibility visibility);
        }
    }
}
