// Stand-in for android.preference / androidx.preference: the default shared preferences file.
using Android.Content;

namespace Android.Preferences
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}

namespace AndroidX.Preference
{
    public static class PreferenceManager
    {
        public static ISharedPreferences GetDefaultSharedPreferences(Context context)
            => Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
    }

    public abstract class PreferenceFragmentCompat : AndroidX.Fragment.App.Fragment
    {
    }
}
