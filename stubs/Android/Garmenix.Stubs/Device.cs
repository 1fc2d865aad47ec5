// Stand-in for the device itself: boots the app, runs the main thread, takes user commands and dumps the screen.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Garmenix.Stubs
{
    /// <summary>The host control API: settings the stand-ins read, the main thread, and the commands a tester gives.</summary>
    public static class Device
    {
        static MainLoop loop;
        static Application application;
        static int toastsShown, urlsShown, errorsShown;
        static int requests;

        public static bool Online { get; set; } = true;
        public static int ApiLevel { get; set; } = 33;
        public static string StorageDir { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "storage");
        public static string AppDir { get; set; } = System.IO.Path.Combine(AppContext.BaseDirectory, "App");
        public static Type ResourceConstant { get; private set; }
        public static List<string> OpenedUrls { get; } = new List<string>();
        public static List<string> Toasts { get; } = new List<string>();
        /// <summary>Exceptions that escaped code on the main thread (the app would have crashed).</summary>
        public static List<string> Errors { get; } = new List<string>();
        public static Action<bool> PendingFingerprint { get; set; }
        public static TimeSpan IdleTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public static Activity CurrentActivity => Host.Top;

        /// <summary>Sets the folders, the resource constants and the API level, and starts the main thread.</summary>
        public static void Boot(string appDir, Type resourceConstant, string storageDir, int apiLevel)
        {
            AppDir = appDir;
            StorageDir = storageDir;
            ApiLevel = apiLevel;
            ResourceConstant = resourceConstant;
            System.IO.Directory.CreateDirectory(storageDir);
            ResourceTable.Load(resourceConstant);
            loop ??= new MainLoop();
        }

        /// <summary>Creates the application as Android does ((IntPtr, JniHandleOwnership) ctor) and calls OnCreate on the main thread.</summary>
        public static void StartApplication(Type applicationType)
        {
            Run(() =>
            {
                application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
                Application.Context = application;
                application.OnCreate();
            });
        }

        /// <summary>Starts the activity marked [Activity(MainLauncher = true)] in the application's assembly.</summary>
        public static void StartLauncher()
        {
            var asm = (application?.GetType() ?? throw new InvalidOperationException("StartApplication first")).Assembly;
            var launcher = asm.GetTypes().FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException("no activity with MainLauncher = true in " + asm.GetName().Name);
            Run(() => application.StartActivity(new Intent(application, launcher).AddFlags(ActivityFlags.NewTask)));
        }

        /// <summary>Queues an action on the main thread.</summary>
        public static void Post(Action action)
        {
            if (loop == null) { action(); return; }
            loop.Post(_ => action(), null);
        }

        public static bool IsMainThread => loop != null && loop.IsMainThread;

        /// <summary>Runs an action on the main thread, then waits until the app is idle; rethrows the action's exception.</summary>
        public static void Run(Action action)
        {
            if (loop == null) throw new InvalidOperationException("Device.Boot first");
            // As Android does for an app's process, HOME is the files folder of the device that runs the command, so the special folders lie under it.
            Environment.SetEnvironmentVariable("HOME", System.IO.Path.Combine(StorageDir, "files"));
            if (loop.IsMainThread) { action(); return; }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                loop.Post(_ => { try { action(); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                if (!done.Wait(IdleTimeout)) throw new TimeoutException("the main thread did not run the command in time");
            }
            WaitIdle();
            if (error != null) throw new InvalidOperationException(error.Message, error);
        }

        /// <summary>Waits until the main queue is empty, no async-void work is pending, no HTTP request is in flight, no
        /// background work is queued and none started from the main thread (such as the app's Task.Run) runs; false on timeout.</summary>
        public static bool WaitIdle()
        {
            if (loop == null || loop.IsMainThread) return true;
            var until = DateTime.UtcNow + IdleTimeout;
            while (DateTime.UtcNow < until)
            {
                if (IsIdle)
                {
                    Thread.Sleep(30);
                    if (IsIdle) return true;
                }
                else Thread.Sleep(5);
            }
            return false;
        }

        static bool IsIdle => loop.IsIdle && Volatile.Read(ref requests) == 0 && ThreadPool.PendingWorkItemCount == 0;

        /// <summary>Counts HTTP requests in flight (Xamarin.Android.Net.AndroidMessageHandler), which the device waits for.</summary>
        internal static void RequestStarted() => Interlocked.Increment(ref requests);
        internal static void RequestEnded() => Interlocked.Decrement(ref requests);

        /// <summary>Ends the app process: the main thread stops and work still queued or in flight is dropped (storage stays).</summary>
        public static void Shutdown()
        {
            loop?.Stop();
            loop = null;
        }

        internal static void ReportCrash(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            lock (Errors) Errors.Add(e.GetType().Name + ": " + e.Message);
            Console.Error.WriteLine("main thread exception: " + e);
        }

        // ---- commands ----

        public static void Tap(string idName, int? item = null) => Run(() =>
        {
            var view = Find(idName);
            Host.Top?.OnUserInteraction();
            // A view that takes no touch passes the finger to the nearest parent that does (a label in its row).
            for (var p = view.Parent as View; item == null && !view.TakesTouch && p != null && p is not AdapterView; p = p.Parent as View) view = p;
            if (item == null) { view.Tap(); return; }
            if (view is TextView textView && textView.TextFormatted is Android.Text.ISpanned spanned)
            {
                // Item N of a text is its Nth link (clickable span).
                var links = spanned.GetSpans(0, textView.Text.Length, typeof(Android.Text.Style.ClickableSpan));
                if (item < 0 || item >= links.Length) throw new ArgumentException($"{idName} has {links.Length} links, no link {item}");
                ((Android.Text.Style.ClickableSpan)links[item.Value]).OnClick(textView);
                return;
            }
            var list = view as AdapterView;
            // Item N of a view repeated in each row of a list or grid (a calendar's day cells) is row N of that list.
            for (var p = view.Parent as View; list == null && view is not ViewGroup && p != null; p = p.Parent as View) list = p as AdapterView;
            var children = Shown(view);
            if (list is AdapterView adapterView)
            {
                if (item < 0 || item >= adapterView.ItemViews.Count) throw new ArgumentException($"{idName} has {adapterView.ItemViews.Count} items, no item {item}");
                // A view of the row that takes clicks itself (a row's link) gets the finger.
                var inRow = view == adapterView ? null : TouchOrder(adapterView.ItemViews[item.Value]).FirstOrDefault(v => v.Id == view.Id);
                if (inRow != null && inRow.HasOnClickListeners) { inRow.Tap(); return; }
                adapterView.ClickItem(item.Value);
                return;
            }
            if (item < 0 || item >= children.Count) throw new ArgumentException($"{idName} has {children.Count} items, no item {item}");
            // A finger on a row reaches the first view in it that takes clicks: the row itself or a link in it.
            var row = children[item.Value];
            (TouchOrder(row).FirstOrDefault(v => v.HasOnClickListeners) ?? row).Tap();
        });

        public static void Type(string idName, string text) => Run(() =>
        {
            if (Find(idName) is not EditText tv) throw new ArgumentException($"{idName} is not a text field");
            if (!tv.Enabled) throw new InvalidOperationException($"{idName} is disabled");
            Host.Top?.OnUserInteraction();
            tv.RequestFocus();
            tv.Text = text;
            // The cursor ends after what the field holds once the app's watchers have run (they may clear it).
            tv.SetSelection(tv.Text.Length);
        });

        public static void Check(string idName) => Run(() =>
        {
            if (Find(idName) is not CompoundButton cb) throw new ArgumentException($"{idName} is not a check box or switch");
            Host.Top?.OnUserInteraction();
            cb.Tap();
        });

        public static void Select(string idName, int n) => Run(() =>
        {
            var view = Find(idName);
            switch (view)
            {
                case AdapterView av: av.SetSelection(n); break;
                case AndroidX.ViewPager.Widget.ViewPager vp: vp.SetCurrentItem(n, false); break;
                case Google.Android.Material.Tabs.TabLayout tl: tl.GetTabAt(n).Select(); break;
                default: throw new ArgumentException($"{idName} is not a list, pager or tab bar");
            }
        });

        /// <summary>A tap on a link to <paramref name="url"/> in the page a WebView shows.</summary>
        public static void Link(string idName, string url) => Run(() =>
        {
            if (Find(idName) is not Android.Webkit.WebView web) throw new ArgumentException($"{idName} is not a web view");
            web.FollowLink(url);
        });

        public static void DialogButton(string text) => Run(() =>
        {
            var dialog = VisibleDialogs().LastOrDefault() ?? throw new InvalidOperationException("no dialog is open");
            if (dialog.ClickButton(text)) return;
            var view = Walk(dialog.ContentRoot, 0).Select(x => x.View)
                .FirstOrDefault(v => v is TextView tv && string.Equals(tv.Text?.Trim(), text.Trim(), StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"the dialog has no button \"{text}\"");
            view.Tap();
        });

        public static void Back() => Run(() =>
        {
            var dialog = VisibleDialogs().LastOrDefault();
            if (dialog != null) { if (dialog.Cancelable) dialog.Cancel(); return; }
            Host.Top?.OnBackPressed();
        });

        public static void Finger(bool ok) => Run(() =>
        {
            var pending = PendingFingerprint ?? throw new InvalidOperationException("nothing is waiting for a fingerprint");
            PendingFingerprint = null;
            pending(ok);
        });

        // ---- screen ----

        /// <summary>The visible view tree of the current activity, open dialogs, and toasts/URLs/errors since the last call.</summary>
        public static string Screen()
        {
            string result = null;
            Run(() => result = Dump());
            return result;
        }

        static string Dump()
        {
            var sb = new StringBuilder();
            var top = Host.Top;
            if (top != null)
            {
                sb.Append("activity: ").AppendLine(top.GetType().Name);
                Print(sb, top.ContentRoot, 1);
            }
            foreach (var d in VisibleDialogs())
            {
                sb.Append("dialog: ").AppendLine(d.Summary());
                if (d.ContentRoot != null) Print(sb, d.ContentRoot, 1);
            }
            lock (Toasts) { foreach (var t in Toasts.Skip(toastsShown)) sb.Append("toast: ").AppendLine(t); toastsShown = Toasts.Count; }
            lock (OpenedUrls) { foreach (var u in OpenedUrls.Skip(urlsShown)) sb.Append("opened: ").AppendLine(u); urlsShown = OpenedUrls.Count; }
            lock (Errors) { foreach (var e in Errors.Skip(errorsShown)) sb.Append("error: ").AppendLine(e); errorsShown = Errors.Count; }
            return sb.ToString();
        }

        /// <summary>Prints the visible tree; children are indented under the nearest printed ancestor.</summary>
        static void Print(StringBuilder sb, View v, int depth)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            bool printed = Line(sb, v, depth);
            foreach (var child in Shown(v)) Print(sb, child, printed ? depth + 1 : depth);
        }

        static bool Line(StringBuilder sb, View v, int depth)
        {
            var idName = v.Id != View.NoId ? ResourceTable.Name("Id", v.Id) : null;
            var text = v.ScreenText;
            var describe = v.Describe();
            if (idName == null && string.IsNullOrEmpty(text) && string.IsNullOrEmpty(describe)) return false;
            sb.Append(' ', depth * 2).Append(v.GetType().Name);
            if (idName != null) sb.Append(" #").Append(idName);
            if (!string.IsNullOrEmpty(text)) sb.Append(" \"").Append(text.Replace("\n", "\\n")).Append('"');
            if (!v.Enabled) sb.Append(" [disabled]");
            if (v is CompoundButton cb && cb.Checked) sb.Append(" [checked]");
            if (v.Selected) sb.Append(" [selected]");
            if (v is AdapterView av && av.SelectedItemPosition >= 0 && v is Spinner) sb.Append(" [selected ").Append(av.SelectedItemPosition).Append(']');
            if (v is TextView tv && !string.IsNullOrEmpty(tv.Hint) && string.IsNullOrEmpty(tv.Text)) sb.Append(" hint=\"").Append(tv.Hint).Append('"');
            if (!string.IsNullOrEmpty(describe)) sb.Append(' ').Append(describe);
            sb.AppendLine();
            return true;
        }

        static IEnumerable<(View View, int Depth)> Walk(View root, int depth)
        {
            if (root == null || root.Visibility != ViewStates.Visible) yield break;
            yield return (root, depth);
            foreach (var child in Shown(root))
                foreach (var x in Walk(child, depth + 1)) yield return x;
        }

        /// <summary>Open dialogs of the activity on top; those of activities below it are hidden behind it.</summary>
        static IEnumerable<Dialog> VisibleDialogs() => Dialog.OpenDialogs.Where(d => d.Context is not Activity owner || owner == Host.Top).ToList();

        /// <summary>Visible views in the order a touch reaches them: a FrameLayout's children overlap, the last added (on top) first.</summary>
        static IEnumerable<View> TouchOrder(View root)
        {
            if (root == null || root.Visibility != ViewStates.Visible) yield break;
            yield return root;
            var children = Shown(root);
            if (root is FrameLayout) children.Reverse();
            foreach (var child in children)
                foreach (var v in TouchOrder(child)) yield return v;
        }

        /// <summary>The visible children a user sees: in a FrameLayout, a full-size child that holds a screen covers those before it.</summary>
        static List<View> Shown(View root)
        {
            var children = root.ChildViews.Where(c => c.Visibility == ViewStates.Visible).ToList();
            if (root is not FrameLayout) return children;
            var cover = children.FindLastIndex(c => c.LayoutParameters is { Width: ViewGroup.LayoutParams.MatchParent, Height: ViewGroup.LayoutParams.MatchParent }
                && c.ChildViews.Any(g => g.Visibility == ViewStates.Visible));
            if (cover > 0) children.RemoveRange(0, cover);
            return children;
        }

        static View Find(string idName)
        {
            var id = ResourceTable.Id("Id", idName) ?? throw new ArgumentException($"unknown id \"{idName}\" (not in Resource.Id)");
            var roots = VisibleDialogs().Reverse().Select(d => d.ContentRoot).ToList();
            if (Host.Top != null) roots.Add(Host.Top.ContentRoot);
            foreach (var root in roots)
            {
                var hit = TouchOrder(root).FirstOrDefault(v => v.Id == id);
                if (hit != null) return hit;
            }
            throw new ArgumentException($"no visible view #{idName} on the screen");
        }
    }
}
