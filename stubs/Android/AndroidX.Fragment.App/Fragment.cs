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
        internal const int Initializing = 0, Created = 1, ViewCreated = 2, Started = 3, Resumed = 4;
        internal int State;
        internal FragmentManager Manager;
        internal FragmentActivity HostActivity;
        internal int ContainerId;
        internal bool Hidden;
        internal bool Removing;
        FragmentManager child;

        public Fragment() { }
        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity => HostActivity;
        public Context Context => HostActivity;
        public Bundle Arguments { get; set; }
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public int Id => ContainerId;
        public Resources Resources => Resources.Current;
        public LayoutInflater LayoutInflater => LayoutInflater.From(HostActivity ?? Android.App.Application.Context);
        public FragmentManager FragmentManager => Manager;
        public FragmentManager ParentFragmentManager => Manager ?? throw new Java.Lang.IllegalStateException($"Fragment {GetType().Name} not associated with a fragment manager.");
        public FragmentManager ChildFragmentManager => child ??= new FragmentManager(this);
        public Fragment ParentFragment => Manager?.ParentFragment;
        public bool IsAdded => HostActivity != null && Manager != null && !Removing;
        public bool IsHidden => Hidden;
        public bool IsResumed => State >= Resumed;
        public bool IsRemoving => Removing;
        public bool IsVisible => IsAdded && !Hidden && View != null && View.Parent != null && View.Visibility == ViewStates.Visible;
        public bool IsDetached => HostActivity == null;
        public virtual bool UserVisibleHint { get; set; } = true;

        public FragmentActivity RequireActivity() => HostActivity ?? throw new Java.Lang.IllegalStateException($"Fragment {GetType().Name} not attached to an activity.");
        public Context RequireContext() => RequireActivity();
        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException($"Fragment {GetType().Name} did not return a View from onCreateView()");
        public string GetString(int resId) => Resources.GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => Resources.GetString(resId, formatArgs);

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void RequestPermissions(string[] permissions, int requestCode)
        {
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
