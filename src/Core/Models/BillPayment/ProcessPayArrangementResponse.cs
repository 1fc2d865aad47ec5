/*
 * Outer wrapper whose single property holds ProcessPaymentArrangementResponse.
 */
namespace Garmenix.Com.Models.BillPayment;

public class ProcessPayArrangementResponse
{
    public ProcessPaymentArrangementResponse ProcessPaymentArrangementResponse { get; set; }
}
