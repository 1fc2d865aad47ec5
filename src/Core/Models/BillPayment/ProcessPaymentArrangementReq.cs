namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Carries the UpdatePaymentArrangement payload as its only property.
/// </summary>
public class ProcessPaymentArrangementReq
{
    public UpdatePaymentArrangement UpdatePaymentArrangement { get; set; }
}
