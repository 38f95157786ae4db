// Stand-in for Android's android.view.ViewGroup: holds its children in order.
using System.Collections.Generic;
using Android.Content;

namespace Android.Views
{
    /// <summary>
    /// A view with children. AddView ignores null (the desktop game may have no view to add).
    /// </summary>
    public class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        internal IReadOnlyList<View> Children
        {
            get { return children; }
        }

        public void AddView(View child)
        {
            if (child != null)
            {
                children.Add(child);
            }
        }

        public void RemoveView(View view)
        {
            children.Remove(view);
        }

        /// <summary>
        /// Width and height a view asks of its parent.
        /// </summary>
        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height)
            {
                Width = width;
                Height = height;
            }

            public int Width { get; set; }

            public int Height { get; set; }
        }
    }
}
