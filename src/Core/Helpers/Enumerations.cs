namespace Garmenix.Com.Helpers
{
    public static class Enumerations
    {
        /// <summary>The login-option choices, in the order the options dialog lists them.</summary>
        public enum LoginOptions
        {
            EnterPasscode = 0,
            Biometric = 1,
            Skip = 2
        }
    }
}
