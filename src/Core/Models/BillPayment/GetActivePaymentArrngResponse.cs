/*
 * Outermost wrapper, holding GetActivePaymentArrangementResponse, which in turn holds the result.
 */
namespace Garmenix.Com.Models.BillPayment;

public class GetActivePaymentArrngResponse
{
    public GetActivePaymentArrangementResponse GetActivePaymentArrangementResponse { get; set; }
}
