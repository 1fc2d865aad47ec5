namespace Garmenix.Com.Models.ReportOutage;

/// <summary>
/// Eligibility result with a MessageStatus string, the premise search results and the address
/// validation response.
/// </summary>
public class ReportOutgEligibilityChkRes
{
    public string MessageStatus { get; set; }
    public SearchPremiseResponse SearchPremiseResponse { get; set; }
    public ValidateAddressResponse ValidateAddressResponse { get; set; }
}
