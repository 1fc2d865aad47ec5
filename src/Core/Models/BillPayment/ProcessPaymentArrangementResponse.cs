namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Wraps ProcessPaymentArrangementRes and sits under ProcessPayArrangementResponse.
/// </summary>
public class ProcessPaymentArrangementResponse
{
    public ProcessPaymentArrangementRes ProcessPaymentArrangementRes { get; set; }
}
