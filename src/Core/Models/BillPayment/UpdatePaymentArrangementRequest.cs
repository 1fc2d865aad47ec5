namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Outermost arrangement request, leading through ProcessPaymentArrangementRequest down to
/// UpdatePaymentArrangement.
/// </summary>
public class UpdatePaymentArrangementRequest
{
    public ProcessPaymentArrangementRequest ProcessPaymentArrangementRequest { get; set; }
}
