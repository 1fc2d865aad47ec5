using Garmenix.Com.Models.ReportOutage;

namespace Garmenix.Com.Droid.Listeners
{
    /// <summary>
    /// This listener is used to notify user about Address selection
    /// </summary>
    public interface IAddressSelectListener
    {
        /// <summary>
        /// Receives the premise entry the user picked.
        /// </summary>
        void onAddressSelect(PremiseList selectedAddress);
    }
}
