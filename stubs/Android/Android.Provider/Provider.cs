// Stand-in for android.provider (Settings, ContactsContract) as namespaces the app imports.
namespace Android.Provider
{
    public static class Settings
    {
    }

    public static class ContactsContract
    {
        public static class CommonDataKinds { }
    }
}
