/*
 * Listener contract raised when editing an address is chosen.
 */
namespace Garmenix.Com.Droid.Listeners
{
    public interface IEditAddressListener
    {
        void onEditAddressSelect();
    }
}
