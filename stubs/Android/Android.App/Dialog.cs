// Stand-in for android.app.Dialog / AlertDialog: open dialogs are listed for the device, buttons run their handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface
    {
        internal static readonly List<Dialog> OpenDialogs = new List<Dialog>();
        View content;

        public Dialog(Context context) { Context = context; }
        /// <summary>
        /// The theme id is ignored in this stub, whereas Android applies it to the dialog window.
        /// </summary>
        public Dialog(Context context, int themeResId) : this(context) { }

        public Context Context { get; }
        public bool IsShowing => OpenDialogs.Contains(this);
        internal bool Cancelable { get; private set; } = true;
        internal string TitleText { get; set; }

        public event EventHandler DismissEvent;
        public event EventHandler CancelEvent;
        public event EventHandler ShowEvent;

        /// <summary>The view tree the device walks (custom content).</summary>
        internal virtual View ContentRoot => content;

        public virtual void Show()
        {
            if (IsShowing) return;
            OnPrepare();
            OpenDialogs.Add(this);
            ShowEvent?.Invoke(this, EventArgs.Empty);
        }

        internal virtual void OnPrepare() { }

        public virtual void Dismiss()
        {
            if (!OpenDialogs.Remove(this)) return;
            DismissEvent?.Invoke(this, EventArgs.Empty);
        }

        public void Cancel()
        {
            if (!IsShowing) return;
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        public void SetCancelable(bool flag) => Cancelable = flag;
        /// <summary>
        /// Does nothing here; on Android the flag decides whether a touch outside the window
        /// cancels the dialog.
        /// </summary>
        public void SetCanceledOnTouchOutside(bool cancel) { }
        public virtual void SetTitle(string title) => TitleText = title;
        public void SetContentView(int layoutResId) => content = LayoutInflater.From(Context).Inflate(layoutResId, null);
        public T FindViewById<T>(int id) where T : View => ContentRoot?.FindViewById(id) as T;

        /// <summary>One line for the screen dump.</summary>
        internal virtual string Summary() => TitleText ?? "";

        /// <summary>Clicks the button (or list item) with this text; false when there is none.</summary>
        internal virtual bool ClickButton(string text) => false;
    }

    public class ProgressDialog : AlertDialog
    {
        public ProgressDialog(Context context) : base(context) { }
    }

    public class AlertDialog : Dialog
    {
        internal readonly AlertContent Alert = new AlertContent();

        protected internal AlertDialog(Context context) : base(context) { }

        public void SetMessage(string message) => Alert.Message = message;
        public override void SetTitle(string title) { base.SetTitle(title); Alert.Title = title; }
        /// <summary>
        /// The icon is dropped in this stub, while Android shows it beside the alert's title.
        /// </summary>
        public void SetIcon(int iconId) { }
        public void SetView(View view) => Alert.View = view;
        public void SetButton(string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton(-1, text, handler);
        public void SetButton2(string text, EventHandler<DialogClickEventArgs> handler) => Alert.SetButton(-2, text, handler);

        internal override View ContentRoot => Alert.View;
        internal override string Summary() => Alert.Summary(TitleText);
        internal override bool ClickButton(string text) => Alert.Click(this, text);

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            readonly AlertContent spec = new AlertContent();
            bool cancelable = true;

            public Builder(Context context) { this.context = context; }

            public Builder SetTitle(string title) { spec.Title = title; return this; }
            public Builder SetMessage(string message) { spec.Message = message; return this; }
            public Builder SetView(View view) { spec.View = view; return this; }
            public Builder SetCancelable(bool cancelable) { this.cancelable = cancelable; return this; }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { spec.SetButton(-1, text, handler); return this; }
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { spec.SetButton(-2, text, handler); return this; }
            public Builder SetSingleChoiceItems(string[] items, int checkedItem, IDialogInterfaceOnClickListener listener) { spec.SetItems(items, checkedItem, null, listener, true); return this; }

            public AlertDialog Create()
            {
                var dialog = new AlertDialog(context);
                spec.CopyTo(dialog.Alert);
                dialog.TitleText = spec.Title;
                dialog.SetCancelable(cancelable);
                return dialog;
            }

            public AlertDialog Show()
            {
                var dialog = Create();
                dialog.Show();
                return dialog;
            }
        }
    }

    /// <summary>What an alert shows: title, message, buttons (-1 positive, -2 negative, -3 neutral), items, custom view.</summary>
    sealed class AlertContent
    {
        public string Title;
        public string Message;
        public View View;
        public readonly SortedDictionary<int, (string Text, EventHandler<DialogClickEventArgs> Handler, IDialogInterfaceOnClickListener Listener)> Buttons
            = new SortedDictionary<int, (string, EventHandler<DialogClickEventArgs>, IDialogInterfaceOnClickListener)>();
        public string[] Items;
        public int CheckedItem = -1;
        public bool SingleChoice;
        public EventHandler<DialogClickEventArgs> ItemHandler;
        public IDialogInterfaceOnClickListener ItemListener;

        public void SetButton(int which, string text, EventHandler<DialogClickEventArgs> handler) => Buttons[which] = (text, handler, null);
        public void SetItems(string[] items, int checkedItem, EventHandler<DialogClickEventArgs> handler, IDialogInterfaceOnClickListener listener, bool single)
        {
            Items = items; CheckedItem = checkedItem; ItemHandler = handler; ItemListener = listener; SingleChoice = single;
        }

        public void CopyTo(AlertContent o)
        {
            o.Title = Title; o.Message = Message; o.View = View;
            foreach (var kv in Buttons) o.Buttons[kv.Key] = kv.Value;
            o.Items = Items; o.CheckedItem = CheckedItem; o.SingleChoice = SingleChoice; o.ItemHandler = ItemHandler; o.ItemListener = ItemListener;
        }

        public string Summary(string title)
        {
            var parts = new List<string> { title ?? Title ?? "", Message ?? "" };
            if (Items != null) parts.Add("items " + string.Join(" | ", Items.Select((s, i) => (i == CheckedItem ? "(x) " : "") + s)));
            parts.Add("buttons " + string.Join(" | ", Buttons.Reverse().Select(b => b.Value.Text)));
            return string.Join(" / ", parts);
        }

        public bool Click(Dialog dialog, string text)
        {
            foreach (var kv in Buttons)
                if (Same(kv.Value.Text, text))
                {
                    kv.Value.Handler?.Invoke(dialog, new DialogClickEventArgs(kv.Key));
                    kv.Value.Listener?.OnClick(dialog, kv.Key);
                    dialog.Dismiss();
                    return true;
                }
            for (int i = 0; Items != null && i < Items.Length; i++)
                if (Same(Items[i], text))
                {
                    CheckedItem = i;
                    ItemHandler?.Invoke(dialog, new DialogClickEventArgs(i));
                    ItemListener?.OnClick(dialog, i);
                    if (!SingleChoice) dialog.Dismiss();
                    return true;
                }
            return false;
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
