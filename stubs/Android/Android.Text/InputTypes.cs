// Stand-in for Android's android.text.InputType values.
using System;

namespace Android.Text
{
    /// <summary>
    /// The kind of text a field takes.
    /// </summary>
    [Flags]
    public enum InputTypes
    {
        ClassText = 1
    }
}
