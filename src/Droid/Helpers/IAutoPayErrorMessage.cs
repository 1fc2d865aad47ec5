namespace Garmenix.Com.Droid.Helpers
{
    /// <summary>
    /// ViewModel object invokes ShowErrorMessage to notify the activity.
    /// </summary>
    public interface IAutoPayErrorMessage
    {
        /// <summary>
        /// Called by the view model to show a message. DismissErrorMsg hides it again.
        /// </summary>
        void ShowErrorMessage(string message);

        void DismissErrorMsg();
    }
}
