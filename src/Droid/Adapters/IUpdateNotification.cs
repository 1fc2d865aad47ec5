/*
 * Contract for updating a notification subscription and returning to the page.
 */
namespace Garmenix.Com.Droid.Adapters
{
    public interface IUpdateNotification
    {
        bool Update(string subscriptionFlag, string deliveryType, string notificationType, string contactId = null);
        void BackToPage();
    }
}
