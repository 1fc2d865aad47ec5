// Stand-in for android.content.DialogInterface and its listener interfaces.
using System;

namespace Android.Content
{
    public interface IDialogInterface
    {
    }

    public interface IDialogInterfaceOnClickListener
    {
        void OnClick(IDialogInterface dialog, int which);
    }

    public interface IDialogInterfaceOnMultiChoiceClickListener
    {
        void OnClick(IDialogInterface dialog, int which, bool isChecked);
    }

    public class DialogClickEventArgs : EventArgs
    {
        public DialogClickEventArgs(int which) { Which = which; }
        public int Which { get; }
    }

    /// <summary>Clip data (copy and paste); only the type exists.</summary>
    public class ClipData : Java.Lang.Object
    {
    }
}
