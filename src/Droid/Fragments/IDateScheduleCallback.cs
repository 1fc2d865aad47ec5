/*
 * Callback contract that passes a chosen date as a string.
 */
namespace Garmenix.Com.Droid.Fragments
{
    public interface IDateScheduleCallback
    {
        void OnDateSent(string date);
    }
}
