namespace Garmenix.Com.Helpers
{
    /// <summary>Figures of the usage story shown for the selected account in this session.</summary>
    public class CurrentSession
    {
        public string usageChoice { get; set; } = "";
        public string TotalChargeCost { get; set; } = "";
        public string DiffTotalChargeCost { get; set; } = "";
        public string DiffTotalUsage { get; set; } = "";
        public string AvgDailyChargeAmount { get; set; } = "";
        public string DiffAvgDailyChargeAmount { get; set; } = "";
        public string PeakHourUsage { get; set; } = "";
        public string DiffPeakHourUsageAmount { get; set; } = "";
        public string PeakHourCharges { get; set; } = "";
        public string DiffPeakHourChargesAmount { get; set; } = "";
        public string DiffPeakIntervalUsageAmount { get; set; } = "";
        public string Temprature { get; set; } = "";

        /// <summary>
        /// Ends the signed-in session: stops the idle timer and returns every <see cref="Session"/> value to its
        /// start state. Values kept in secure storage stay.
        /// </summary>
        public void ResetSession()
        {
            SessionManagement.Instance.EndTrackSession();
            Session.Clear();
        }
    }
}
