/*
 * Wraps GetActivePaymentArrangementRes one level above the result itself.
 */
namespace Garmenix.Com.Models.BillPayment;

public class GetActivePaymentArrangementResponse
{
    public GetActivePaymentArrangementRes GetActivePaymentArrangementRes { get; set; }
}
