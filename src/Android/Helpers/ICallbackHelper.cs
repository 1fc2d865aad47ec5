/*
 * Contract with one method for calling back a caller.
 */
namespace Garmenix.Com.Droid.Helpers
{
    public interface ICallbackHelper
    {
        void InvokeCallerBack();
    }
}
