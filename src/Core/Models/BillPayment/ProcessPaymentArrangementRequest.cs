namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Wraps ProcessPaymentArrangementReq one level above the UpdatePaymentArrangement payload.
/// </summary>
public class ProcessPaymentArrangementRequest
{
    public ProcessPaymentArrangementReq ProcessPaymentArrangementReq { get; set; }
}
