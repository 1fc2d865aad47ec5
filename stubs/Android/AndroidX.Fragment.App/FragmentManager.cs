// Stand-in for androidx.fragment.app.FragmentManager / FragmentTransaction: add, replace, remove, hide/show and the back stack.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Garmenix.Stubs;

namespace AndroidX.Fragment.App
{
    public class FragmentManager : Java.Lang.Object
    {
        public const int PopBackStackInclusive = 1;

        readonly FragmentActivity activity;
        internal readonly Fragment ParentFragment;
        readonly List<Fragment> added = new List<Fragment>();
        readonly List<FragmentTransaction> backStack = new List<FragmentTransaction>();
        readonly List<Action> pending = new List<Action>();
        bool executing;
        bool flushQueued;

        internal FragmentManager(FragmentActivity activity) { this.activity = activity; }
        internal FragmentManager(Fragment parent) { ParentFragment = parent; }

        FragmentActivity Activity => activity ?? ParentFragment.HostActivity;
        int HostState => activity != null ? activity.FragmentState : ParentFragment.State;

        public int BackStackEntryCount => backStack.Count;
        /// <summary>
        /// Fixed at false because this stub never saves state, whereas AndroidX returns true once
        /// the host has saved its state, and a plain commit then throws.
        /// </summary>
        public bool IsStateSaved => false;

        public event EventHandler BackStackChanged;

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);
        public Fragment FindFragmentById(int id) => added.LastOrDefault(f => f.ContainerId == id) ?? backStack.SelectMany(b => b.Fragments).LastOrDefault(f => f.ContainerId == id);
        public Fragment FindFragmentByTag(string tag) => added.LastOrDefault(f => f.Tag == tag) ?? backStack.SelectMany(b => b.Fragments).LastOrDefault(f => f.Tag == tag);

        public void PopBackStack() => Enqueue(() => PopTo(null, 0, true));
        public void PopBackStack(string name, int flags) => Enqueue(() => PopTo(name, flags, false));
        public bool PopBackStackImmediate()
        {
            ExecutePendingTransactions();
            return PopTo(null, 0, true);
        }
        public bool PopBackStackImmediate(string name, int flags)
        {
            ExecutePendingTransactions();
            return PopTo(name, flags, false);
        }

        public bool ExecutePendingTransactions()
        {
            if (executing) return false;
            bool any = false;
            executing = true;
            try
            {
                while (pending.Count > 0)
                {
                    var next = pending[0];
                    pending.RemoveAt(0);
                    next();
                    any = true;
                }
            }
            finally { executing = false; }
            return any;
        }

        internal void Enqueue(Action action)
        {
            pending.Add(action);
            if (flushQueued) return;
            flushQueued = true;
            Device.Post(() => { flushQueued = false; ExecutePendingTransactions(); });
        }

        /// <summary>Pops the top entry (single) or every entry above the named one (with it when inclusive).</summary>
        bool PopTo(string name, int flags, bool single)
        {
            int index;
            if (single) index = backStack.Count - 1;
            else if (name == null) index = (flags & PopBackStackInclusive) != 0 ? 0 : backStack.Count;
            else
            {
                index = backStack.FindLastIndex(b => b.Name == name);
                if (index < 0) return false;
                if ((flags & PopBackStackInclusive) == 0) index++;
            }
            // With a null name and no inclusive flag the index equals the count, so nothing is
            // popped and false comes back, while AndroidX pops the top entry in that case.
            if (index < 0 || index >= backStack.Count) return false;
            while (backStack.Count > index)
            {
                var record = backStack[^1];
                backStack.RemoveAt(backStack.Count - 1);
                record.Reverse();
            }
            BackStackChanged?.Invoke(this, EventArgs.Empty);
            return true;
        }

        internal void Executed(FragmentTransaction record)
        {
            if (record.OnBackStack)
            {
                backStack.Add(record);
                BackStackChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal IEnumerable<Fragment> InContainer(int containerId) => added.Where(f => f.ContainerId == containerId).ToList();

        internal void AddFragment(Fragment f)
        {
            if (added.Contains(f)) throw new Java.Lang.IllegalStateException("Fragment already added: " + f.GetType().Name);
            f.Manager = this;
            f.Removing = false;
            added.Add(f);
            MoveTo(f, HostState);
        }

        internal void RemoveFragment(Fragment f, bool keepCreated)
        {
            if (!added.Remove(f)) return;
            f.Removing = true;
            MoveTo(f, keepCreated ? Fragment.Created : Fragment.Initializing);
        }

        internal void SetHidden(Fragment f, bool hidden)
        {
            if (f.Hidden == hidden) return;
            f.Hidden = hidden;
            if (f.View != null) f.View.Visibility = hidden ? ViewStates.Gone : ViewStates.Visible;
            f.OnHiddenChanged(hidden);
        }

        /// <summary>Moves every added fragment to the host's state (called when the host's lifecycle moves).</summary>
        internal void DispatchState()
        {
            foreach (var f in added.ToList()) MoveTo(f, HostState);
        }

        internal void MoveTo(Fragment f, int target)
        {
            while (f.State < target)
            {
                switch (f.State)
                {
                    case Fragment.Initializing:
                        f.HostActivity = Activity;
                        f.Manager = this;
                        f.OnAttach(Activity);
                        // Saved state is always null here because this stub never restores
                        // fragments, whereas AndroidX passes the bundle saved before the host was
                        // recreated.
                        f.OnCreate(null);
                        break;
                    case Fragment.Created:
                        CreateView(f);
                        break;
                    case Fragment.ViewCreated:
                        f.OnStart();
                        break;
                    case Fragment.Started:
                        f.OnResume();
                        break;
                }
                f.State++;
                f.ChildManagerIfAny?.DispatchState();
            }
            while (f.State > target)
            {
                f.State--;
                f.ChildManagerIfAny?.DispatchState();
                switch (f.State)
                {
                    case Fragment.Started: f.OnPause(); break;
                    case Fragment.ViewCreated: f.OnStop(); break;
                    case Fragment.Created:
                        f.OnDestroyView();
                        if (f.View?.Parent is ViewGroup parent) parent.RemoveView(f.View);
                        f.View = null;
                        break;
                    case Fragment.Initializing:
                        f.OnDestroy();
                        f.OnDetach();
                        f.HostActivity = null;
                        f.Manager = null;
                        break;
                }
            }
        }

        void CreateView(Fragment f)
        {
            ViewGroup container = null;
            if (f.ContainerId != 0)
            {
                var root = ParentFragment != null ? ParentFragment.View : Activity.ContentRootView;
                container = root?.FindViewById(f.ContainerId) as ViewGroup
                    ?? throw new Java.Lang.IllegalArgumentException($"No view found for id 0x{f.ContainerId:x} ({ResourceTable.Name("Id", f.ContainerId)}) for fragment {f.GetType().Name}");
            }
            var inflater = LayoutInflater.From(Activity);
            var view = f.OnCreateView(inflater, container, null);
            f.View = view;
            if (view != null)
            {
                if (f.Hidden) view.Visibility = ViewStates.Gone;
                if (container != null && view.Parent == null) container.AddView(view);
                f.OnViewCreated(view, null);
            }
            f.OnActivityCreated(null);
        }
    }

    /// <summary>
    /// Declares no members here, unlike AndroidX's BackStackEntry, which exposes the entry's id and
    /// name; FragmentTransaction carries Name and Id itself.
    /// </summary>
    public interface IBackStackEntry
    {
    }

    public class FragmentTransaction : Java.Lang.Object, IBackStackEntry
    {
        public const int TransitFragmentOpen = 4097;
        public const int TransitFragmentFade = 4099;

        enum Kind { Add, Replace, Remove, Hide, Show }
        sealed class Op
        {
            public Kind Kind;
            public Fragment Fragment;
            public int ContainerId;
            public string Tag;
            public List<Fragment> Replaced = new List<Fragment>();
        }

        static int nextId;
        readonly FragmentManager manager;
        readonly List<Op> ops = new List<Op>();
        bool committed;

        internal FragmentTransaction(FragmentManager manager) { this.manager = manager; }

        public string Name { get; private set; }
        public int Id { get; private set; } = -1;
        internal bool OnBackStack { get; private set; }
        internal IEnumerable<Fragment> Fragments => ops.SelectMany(o => o.Replaced.Append(o.Fragment));

        public FragmentTransaction Add(int containerViewId, Fragment fragment) => Add(containerViewId, fragment, null);
        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) { ops.Add(new Op { Kind = Kind.Add, Fragment = fragment, ContainerId = containerViewId, Tag = tag }); return this; }
        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);
        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) { ops.Add(new Op { Kind = Kind.Replace, Fragment = fragment, ContainerId = containerViewId, Tag = tag }); return this; }
        public FragmentTransaction Remove(Fragment fragment) { ops.Add(new Op { Kind = Kind.Remove, Fragment = fragment }); return this; }
        public FragmentTransaction AddToBackStack(string name) { OnBackStack = true; Name = name; return this; }
        /// <summary>
        /// The transition is ignored and no animation runs, unlike AndroidX.
        /// </summary>
        public FragmentTransaction SetTransition(int transit) => this;
        public FragmentTransaction SetTransition(Android.App.FragmentTransit transit) => this;

        public int Commit() => Schedule();
        /// <summary>
        /// Runs even after AddToBackStack and then records the entry on the back stack with Id left
        /// at -1, whereas AndroidX refuses commitNow on such a transaction with
        /// IllegalStateException.
        /// </summary>
        public void CommitNow() { Check(); Execute(); }
        public void CommitNowAllowingStateLoss() => CommitNow();

        void Check()
        {
            if (committed) throw new Java.Lang.IllegalStateException("commit already called");
            committed = true;
        }

        int Schedule()
        {
            Check();
            if (OnBackStack) Id = nextId++;
            manager.Enqueue(Execute);
            return Id;
        }

        void Execute()
        {
            foreach (var op in ops)
            {
                switch (op.Kind)
                {
                    case Kind.Add:
                        op.Fragment.ContainerId = op.ContainerId;
                        if (op.Tag != null) op.Fragment.Tag = op.Tag;
                        manager.AddFragment(op.Fragment);
                        break;
                    case Kind.Replace:
                        foreach (var old in manager.InContainer(op.ContainerId))
                        {
                            if (old == op.Fragment) continue;
                            op.Replaced.Add(old);
                            manager.RemoveFragment(old, OnBackStack);
                        }
                        op.Fragment.ContainerId = op.ContainerId;
                        if (op.Tag != null) op.Fragment.Tag = op.Tag;
                        if (op.Fragment.Manager == null || op.Fragment.Removing) manager.AddFragment(op.Fragment);
                        break;
                    case Kind.Remove: manager.RemoveFragment(op.Fragment, OnBackStack); break;
                    case Kind.Hide: manager.SetHidden(op.Fragment, true); break;
                    case Kind.Show: manager.SetHidden(op.Fragment, false); break;
                }
            }
            manager.Executed(this);
        }

        /// <summary>Undoes this back-stack entry (pop): added fragments go, replaced or removed ones come back.</summary>
        internal void Reverse()
        {
            for (int i = ops.Count - 1; i >= 0; i--)
            {
                var op = ops[i];
                switch (op.Kind)
                {
                    case Kind.Add: manager.RemoveFragment(op.Fragment, false); break;
                    case Kind.Replace:
                        manager.RemoveFragment(op.Fragment, false);
                        foreach (var old in op.Replaced) manager.AddFragment(old);
                        break;
                    case Kind.Remove: manager.AddFragment(op.Fragment); break;
                    case Kind.Hide: manager.SetHidden(op.Fragment, false); break;
                    case Kind.Show: manager.SetHidden(op.Fragment, true); break;
                }
            }
        }
    }

    public class FragmentActivity : AndroidX.Core.App.ComponentActivity
    {
        FragmentManager fragments;
        internal int FragmentState;

        public FragmentActivity() { }

        public FragmentManager SupportFragmentManager => fragments ??= new FragmentManager(this);
        internal Android.Views.ViewGroup ContentRootView => ContentRoot;

        internal override void DispatchState(int state)
        {
            FragmentState = state;
            fragments?.DispatchState();
        }

        /// <summary>Pops the fragment back stack if it has entries, else finishes.</summary>
        public override void OnBackPressed()
        {
            if (fragments != null && fragments.PopBackStackImmediate()) return;
            Finish();
        }
    }
}

