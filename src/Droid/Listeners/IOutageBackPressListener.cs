/*
 * Back-press contract whose bool result reports whether the press was handled.
 */
namespace Garmenix.Com.Droid.Listeners
{
    internal interface IOutageBackPressListener
    {
        bool OnBackPressed();
    }
}
