// Stand-in for Android's android.content.Intent: holds its action and address.
namespace Android.Content
{
    /// <summary>
    /// An action with an address. Activity.StartActivityForResult prints the address of a view
    /// intent.
    /// </summary>
    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        internal string Action { get; }

        internal Android.Net.Uri Data { get; }
    }
}
