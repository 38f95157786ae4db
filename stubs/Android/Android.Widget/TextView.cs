// Stand-in for Android's android.widget.TextView: holds its text, text size and compound
// drawables; nothing is drawn.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Widget
{
    /// <summary>
    /// A view showing text. A console dialog prints its text.
    /// </summary>
    public class TextView : Android.Views.View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        public string Text { get; set; }

        internal ComplexUnitType TextSizeUnit { get; private set; }

        internal float TextSize { get; private set; }

        internal Drawable[] CompoundDrawables { get; private set; }

        public void SetText(string text, BufferType type)
        {
            Text = text;
        }

        public void SetTextSize(ComplexUnitType unit, float size)
        {
            TextSizeUnit = unit;
            TextSize = size;
        }

        public void SetCompoundDrawables(Drawable left, Drawable top, Drawable right, Drawable bottom)
        {
            CompoundDrawables = new Drawable[] { left, top, right, bottom };
        }

        /// <summary>
        /// How the text is kept.
        /// </summary>
        public enum BufferType
        {
            Spannable = 1
        }
    }
}
