// Stand-in for android.hardware.fingerprint.FingerprintManager: a sensor with one enrolled finger; Authenticate waits for
// the device's next touch (Device.PendingFingerprint) and reports it to the callback on the main thread.
using System;
using Android.OS;
using Android.Runtime;
using Garmenix.Stubs;
using Javax.Crypto;

namespace Android.Hardware.Fingerprints
{
    public enum FingerprintState
    {
        ErrorCanceled = 5, ErrorLockout = 7,
    }

    [Flags]
    public enum FingerprintAuthenticationFlags { }

    public class FingerprintManager : Java.Lang.Object
    {
        /// <summary>Failed touches in a row before the sensor locks out, as on Android.</summary>
        const int AttemptsBeforeLockout = 5;

        FingerprintManager() { }

        /// <summary>
        /// Both are fixed at true in this stub; Android reports whether a sensor is present and
        /// whether any finger is enrolled.
        /// </summary>
        public bool IsHardwareDetected => true;
        public bool HasEnrolledFingerprints => true;

        /// <summary>
        /// The handler is ignored and callbacks always go through Device.Post; Android delivers
        /// them on the given handler's thread.
        /// </summary>
        public void Authenticate(CryptoObject crypto, CancellationSignal cancel, FingerprintAuthenticationFlags flags, AuthenticationCallback callback, Handler handler)
        {
            if (callback == null) throw new ArgumentNullException(nameof(callback));
            if (cancel != null && cancel.IsCanceled) return;
            int failures = 0;
            Action<bool> touch = null;
            touch = ok => Device.Post(() =>
            {
                if (ok) { callback.OnAuthenticationSucceeded(new AuthenticationResult(crypto)); return; }
                callback.OnAuthenticationFailed();
                if (++failures < AttemptsBeforeLockout) { Device.PendingFingerprint = touch; return; }
                callback.OnAuthenticationError(FingerprintState.ErrorLockout, new Java.Lang.String("Too many attempts. Try again later."));
            });
            Device.PendingFingerprint = touch;
            if (cancel != null)
                cancel.CancelEvent += (s, e) =>
                {
                    if (Device.PendingFingerprint != touch) return;
                    Device.PendingFingerprint = null;
                    Device.Post(() => callback.OnAuthenticationError(FingerprintState.ErrorCanceled, new Java.Lang.String("Fingerprint operation cancelled.")));
                };
        }

        public class CryptoObject : Java.Lang.Object
        {
            public CryptoObject(Cipher cipher) { Cipher = cipher; }
            public Cipher Cipher { get; }
        }

        public class AuthenticationResult : Java.Lang.Object
        {
            internal AuthenticationResult(CryptoObject crypto) { CryptoObject = crypto; }
            public CryptoObject CryptoObject { get; }
        }

        public abstract class AuthenticationCallback : Java.Lang.Object
        {
            public virtual void OnAuthenticationError([GeneratedEnum] FingerprintState errorCode, Java.Lang.ICharSequence errString) { }
            public virtual void OnAuthenticationFailed() { }
            public virtual void OnAuthenticationSucceeded(AuthenticationResult result) { }
        }
    }
}
