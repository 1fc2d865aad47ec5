// Stand-in for android.hardware.biometrics.BiometricPrompt: the system prompt; Authenticate waits for the device's next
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
        HwUnavailable = 1, UnableToProcess = 2, Timeout = 3, NoSpace = 4, Canceled = 5,
        Lockout = 7, Vendor = 8, LockoutPermanent = 9, UserCanceled = 10, NoBiometrics = 11, HwNotPresent = 12,
    }

    public class BiometricPrompt : Java.Lang.Object
    {
        const int AttemptsBeforeLockout = 5;

        BiometricPrompt(Builder builder)
        {
            Title = builder.Title;
            Description = builder.Description;
            NegativeButtonText = builder.NegativeText?.ToString();
        }

        public string Title { get; }
        public string Description { get; }
        public string NegativeButtonText { get; }

        public void Authenticate(CancellationSignal cancel, IExecutor executor, AuthenticationCallback callback) =>
            Start(null, cancel, executor, callback);

        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, IExecutor executor, AuthenticationCallback callback) =>
            Start(crypto, cancel, executor, callback);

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
            touch = ok =>
            {
                if (ok) { Report(() => callback.OnAuthenticationSucceeded(new AuthenticationResult(crypto))); return; }
                Report(() => callback.OnAuthenticationFailed());
                if (++failures < AttemptsBeforeLockout) { Device.PendingFingerprint = touch; return; }
                Report(() => callback.OnAuthenticationError(BiometricErrorCode.Lockout, new Java.Lang.String("Too many attempts. Try again later.")));
            };
            Device.PendingFingerprint = touch;
            if (cancel != null)
                cancel.CancelEvent += (s, e) =>
                {
                    if (Device.PendingFingerprint != touch) return;
                    Device.PendingFingerprint = null;
                    Report(() => callback.OnAuthenticationError(BiometricErrorCode.Canceled, new Java.Lang.String("Authentication canceled")));
                };
        }

        public class CryptoObject : Java.Lang.Object
        {
            public CryptoObject(Javax.Crypto.Cipher cipher) { Cipher = cipher; }
            public Javax.Crypto.Cipher Cipher { get; }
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
            public virtual void OnAuthenticationHelp([GeneratedEnum] BiometricAcquiredStatus helpCode, Java.Lang.ICharSequence helpString) { }
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
        }

        public class Builder : Java.Lang.Object
        {
            readonly Context context;
            internal string Title, Description;
            internal Java.Lang.ICharSequence NegativeText;
            internal IExecutor NegativeExecutor;
            internal IDialogInterfaceOnClickListener NegativeListener;

            public Builder(Context context) { this.context = context; }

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

    public enum BiometricAcquiredStatus { Good = 0, Partial = 1, Insufficient = 2, ImagerDirty = 3, TooSlow = 4, TooFast = 5, Vendor = 6 }
}
