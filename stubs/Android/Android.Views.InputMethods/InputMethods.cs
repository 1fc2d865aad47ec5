// Stand-in for android.view.inputmethod: the soft keyboard does nothing; editor actions are plain enums.
using Android.OS;

namespace Android.Views.InputMethods
{
    public enum ImeAction { }

    [System.Flags]
    public enum HideSoftInputFlags { None = 0 }

    [System.Flags]
    public enum ShowFlags { Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
        public void ToggleSoftInput(ShowFlags showFlags, int hideFlags) { }
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => true;
    }
}
