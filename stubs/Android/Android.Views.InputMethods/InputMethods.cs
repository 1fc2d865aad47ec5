// Stand-in for android.view.inputmethod: the soft keyboard does nothing; editor actions are plain enums.
using Android.OS;

namespace Android.Views.InputMethods
{
    public enum ImeAction { Unspecified = 0, None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6, Previous = 7 }

    [System.Flags]
    public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    [System.Flags]
    public enum ShowFlags { Implicit = 1, Forced = 2 }

    public class InputMethodManager : Java.Lang.Object
    {
        public void ToggleSoftInput(ShowFlags showFlags, HideSoftInputFlags hideFlags) { }
        public void ToggleSoftInput(ShowFlags showFlags, int hideFlags) { }
        public bool HideSoftInputFromWindow(IBinder windowToken, HideSoftInputFlags flags) => true;
        public bool HideSoftInputFromWindow(IBinder windowToken, int flags) => true;
        public bool ShowSoftInput(View view, ShowFlags flags) => true;
    }
}
