/*
 * Contract for updating auto-pay details, either directly or after a check.
 */
namespace Garmenix.Com.Droid.Helpers
{
    public interface IAutoPayHelper
    {

        void UpdateAutoPayDetails(bool isCalledFromPaymentus);
        void CheckAndUpdateAutoPayDetails();

    }
}
