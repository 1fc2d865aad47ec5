/*
 * Outermost schedule response, leading down to ManagePaymentScheduleRes and its details.
 */
namespace Garmenix.Com.Models.BillPayment;

public class PaymentScheduleResponse
{
    public ManagePaymentScheduleResponse ManagePaymentScheduleResponse { get; set; }
}
