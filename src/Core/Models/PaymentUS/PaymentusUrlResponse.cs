namespace Garmenix.Com.Models.PaymentUS;

/// <summary>
/// Carries a single PaymentusUrl string.
/// </summary>
public class PaymentusUrlResponse
{
    public string PaymentusUrl { get; set; }
}
