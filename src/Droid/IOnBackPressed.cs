/*
 * Contract for types that handle a back-button press.
 */
using Android.App;
using Android.OS;

namespace Garmenix.Com.Droid
{
    public interface IOnBackPressed
    {
        void OnBackPressed();
    }
}
