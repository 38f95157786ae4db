// Stand-in for Android's android.widget.EditText: an editable text view. In a console dialog the
// typed line becomes its Text.
using Android.Content;
using Android.Text;
using Android.Views.InputMethods;

namespace Android.Widget
{
    /// <summary>
    /// A text field; holds its text, input type and action key.
    /// </summary>
    public class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }

        public ImeAction ImeOptions { get; set; }

        internal InputTypes RawInputType { get; private set; }

        public void SetRawInputType(InputTypes type)
        {
            RawInputType = type;
        }
    }
}
