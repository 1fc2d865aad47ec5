namespace Garmenix.Com.Helpers.Logging
{
    public static class LogManager
    {
        /// <summary>Writes an error line to the standard error stream.</summary>
        public static void Error(string message)
        {
            Console.Error.WriteLine("ERROR " + message);
        }
    }
}
