/*
 * Builds a passcode one key press at a time. Keys are appended up to a cap of 6 characters for
 * setup or 4 for login, and "DELETE" removes the last character. The text so far is returned after
 * each key.
 */
using Android.OS;

namespace Garmenix.Com.Droid.Helpers
{
    public class PasscodeCommonFunctions
    {
        /// <summary>
        /// Kept between calls, so each entry flow needs its own instance.
        /// </summary>
        public string passcode = string.Empty;

        public string SetPasscode(string btnId)
        {
            // Any casing of "DELETE" counts as the delete key.
            if ((btnId.ToString().ToUpper() == "DELETE") && (passcode.Length <= 6 && passcode.Length > 0))
                passcode = passcode.Remove(passcode.Length - 1);
            else if (passcode.Length < 6)
                passcode += btnId;

            return passcode;
        }

        public string SetPasscodeForLogin(string btnId)
        {
            if ((btnId.ToString().ToUpper() == "DELETE") && (passcode.Length <= 4 && passcode.Length > 0))
                passcode = passcode.Remove(passcode.Length - 1);
            else if (passcode.Length < 4)
                passcode += btnId;

            return passcode;
        }

        public int FillorEmptyPasscodeImage(bool isDelete, bool isCalledFromPasscodeFlow)
        {
            // Returns one of two fixed drawable resource ids, chosen by isDelete.
            return isDelete ? 2131231283 : 2131231278;
        }
    }
}
