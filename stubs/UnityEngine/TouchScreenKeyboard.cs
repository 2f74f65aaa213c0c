// Part of the stand-in for the Unity engine: the phone's soft keyboard. It stays open until the
// person at the player types a line into it (StandIn.TypeOnKeyboard).
namespace UnityEngine
{
    public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

    public class TouchScreenKeyboard
    {
        internal static TouchScreenKeyboard open;

        TouchScreenKeyboard(string text) { this.text = text ?? ""; }

        public string text { get; set; }
        public bool active { get { return open == this; } set { if (!value && open == this) { open = null; wasCanceled = true; } } }
        public bool done { get; internal set; }
        public bool wasCanceled { get; internal set; }

        public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType = TouchScreenKeyboardType.Default)
        {
            if (open != null) open.wasCanceled = true;
            return open = new TouchScreenKeyboard(text);
        }
    }
}
