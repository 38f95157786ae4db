// Stand-in for Android's android.view.inputmethod IME action values.
namespace Android.Views.InputMethods
{
    /// <summary>
    /// The action key a soft keyboard shows.
    /// </summary>
    public enum ImeAction
    {
        Search = 3
    }
}
