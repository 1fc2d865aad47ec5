/*
 * Contract for a usage screen: tab and day queries, daily view launch, error messages and banners.
 */
namespace Garmenix.Com.Droid.Helpers
{
    public interface IUsageErrorMessage
    {
        int GetCurrentTabNumber();
        void LaunchDailyViewForSelectedDate(string selectedDate);
        string GetDaySelectedInMonthlyView();
        void ErrorMsg(string message);
        void AddBannerMsg(string message, string messageType, int scope);
        void DisplayBanner(int index = 0);
        void DismissErrorMsg();
    }
}
