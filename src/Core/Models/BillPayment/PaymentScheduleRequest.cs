/*
 * Outermost schedule request, nesting ManagePaymentScheduleRequest and then
 * ManagePaymentScheduleReq.
 */
namespace Garmenix.Com.Models.BillPayment;

public class PaymentScheduleRequest
{
    public ManagePaymentScheduleRequest ManagePaymentScheduleRequest { get; set; }
}
