// Stand-in for android.hardware.biometrics.BiometricPrompt: the system prompt, shown as a dialog (title, description,
// the negative button; "Not recognized. Try again." after a failed touch); Authenticate waits for the device's next
// touch (Device.PendingFingerprint) and reports it to the callback through the given executor.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Garmenix.Stubs;
using Java.Util.Concurrent;

namespace Android.Hardware.Biometrics
{
    public enum BiometricErrorCode
    {
        Timeout = 3, Canceled = 5,
        Lockout = 7, LockoutPermanent = 9, UserCanceled = 10,
    }

    public class BiometricPrompt : Java.Lang.Object
    {
        const int AttemptsBeforeLockout = 5;
        const string NotRecognized = "Not recognized. Try again.";
        readonly Builder builder;

        BiometricPrompt(Builder builder)
        {
            this.builder = builder;
            Title = builder.Title;
            Description = builder.Description;
            NegativeButtonText = builder.NegativeText?.ToString();
        }

        public string Title { get; }
        public string Description { get; }
        public string NegativeButtonText { get; }

        public void Authenticate(CancellationSignal cancel, IExecutor executor, AuthenticationCallback callback) =>
            Start(null, cancel, executor, callback);

        void Start(CryptoObject crypto, CancellationSignal cancel, IExecutor executor, AuthenticationCallback callback)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            if (cancel != null && cancel.IsCanceled) return;
            void Report(Action action)
            {
                if (executor != null) executor.Execute(new Java.Lang.Runnable(action));
                else Device.Post(action);
            }
            int failures = 0;
            Action<bool> touch = null;
            var prompt = new Android.App.AlertDialog.Builder(builder.Context).SetTitle(Title).SetMessage(Description).Create();
            // The negative button hands its click to the app's executor; back cancels the prompt.
            prompt.SetButton2(NegativeButtonText, (s, e) =>
            {
                Device.PendingFingerprint = null;
                builder.NegativeExecutor.Execute(new Java.Lang.Runnable(() => builder.NegativeListener?.OnClick(prompt, e.Which)));
            });
            prompt.CancelEvent += (s, e) =>
            {
                Device.PendingFingerprint = null;
                Report(() => callback.OnAuthenticationError(BiometricErrorCode.UserCanceled, new Java.Lang.String("Authentication canceled by user")));
            };
            touch = ok =>
            {
                if (ok) { prompt.Dismiss(); Report(() => callback.OnAuthenticationSucceeded(new AuthenticationResult(crypto))); return; }
                prompt.SetMessage(Description + "\n" + NotRecognized);
                Report(() => callback.OnAuthenticationFailed());
                if (++failures < AttemptsBeforeLockout) { Device.PendingFingerprint = touch; return; }
                prompt.Dismiss();
                Report(() => callback.OnAuthenticationError(BiometricErrorCode.Lockout, new Java.Lang.String("Too many attempts. Try again later.")));
            };
            Device.PendingFingerprint = touch;
            prompt.Show();
            if (cancel != null)
                cancel.CancelEvent += (s, e) =>
                {
                    if (Device.PendingFingerprint != touch) return;
                    Device.PendingFingerprint = null;
                    prompt.Dismiss();
                    Report(() => callback.OnAuthenticationError(BiometricErrorCode.Canceled, new Java.Lang.String("Authentication canceled")));
                };
        }

        public class CryptoObject : Java.Lang.Object
        {
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult(CryptoObject crypto) { CryptoObject = crypto; }
            public CryptoObject CryptoObject { get; }
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError([GeneratedEnum] BiometricErrorCode errorCode, Java.Lang.ICharSequence errString) { }
            public virtual void OnAuthenticationFailed() { }
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
        }

        public class Builder : Java.Lang.Object
        {
            internal readonly Context Context;
            internal string Title, Description;
            internal Java.Lang.ICharSequence NegativeText;
            internal IExecutor NegativeExecutor;
            internal IDialogInterfaceOnClickListener NegativeListener;

            public Builder(Context context) { Context = context; }

            public Builder SetTitle(string title) { Title = title; return this; }
            public Builder SetDescription(string description) { Description = description; return this; }

            public Builder SetNegativeButton(Java.Lang.ICharSequence text, IExecutor executor, IDialogInterfaceOnClickListener listener)
            {
                NegativeText = text;
                NegativeExecutor = executor;
                NegativeListener = listener;
                return this;
            }

            public BiometricPrompt Build()
            {
                if (string.IsNullOrEmpty(Title)) throw new ArgumentException("Title must be set and non-empty");
                if (NegativeText == null) throw new ArgumentException("Negative text must be set and non-empty");
                return new BiometricPrompt(this);
            }
        }
    }
}
