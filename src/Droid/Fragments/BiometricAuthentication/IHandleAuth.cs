/*
 * Contract for receiving a biometric prompt's success, failure and error results.
 */
using Android.App;
using Android.Hardware.Biometrics;

namespace Garmenix.Com.Droid.Fragments.BiometricAuthentication
{
    public interface IHandleAuth
    {
        void HandleSuccessfulAuth();

        void HandleAuthFailure();

        void HandleAuthError(BiometricErrorCode errorCode);
    }
}
