// Stand-in for androidx.fragment.app.Fragment: lifecycle driven by its FragmentManager, view placed in its container.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Garmenix.Stubs;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object
    {
        internal const int Initializing = 0, Created = 1, ViewCreated = 2, Started = 3;
        internal int State;
        internal FragmentManager Manager;
        internal FragmentActivity HostActivity;
        internal int ContainerId;
        internal bool Hidden;
        internal bool Removing;
        FragmentManager child;

        public Fragment() { }

        public FragmentActivity Activity => HostActivity;
        public Context Context => HostActivity;
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        /// <summary>
        /// Gives Resources.Current even when the fragment is detached, whereas AndroidX throws
        /// IllegalStateException then.
        /// </summary>
        public Resources Resources => Resources.Current;
        public LayoutInflater LayoutInflater => LayoutInflater.From(HostActivity ?? Android.App.Application.Context);
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ChildFragmentManager => child ??= new FragmentManager(this);
        public bool IsAdded => HostActivity != null && Manager != null && !Removing;
        public virtual bool UserVisibleHint { get; set; } = true;

        public FragmentActivity RequireActivity() => HostActivity ?? throw new Java.Lang.IllegalStateException($"Fragment {GetType().Name} not attached to an activity.");

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            // Never asks the user: this stub posts the result callback with a default-valued grant
            // entry for each permission, whereas AndroidX shows the system dialog and reports the
            // user's answers.
            Device.Post(() => OnRequestPermissionsResult(requestCode, permissions, new Android.Content.PM.Permission[permissions.Length]));
        }

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults) { }

        internal FragmentManager ChildManagerIfAny => child;
    }
}
