/*
 * Wraps ManagePaymentScheduleRes one level down from PaymentScheduleResponse.
 */
namespace Garmenix.Com.Models.BillPayment;

public class ManagePaymentScheduleResponse
{
    public ManagePaymentScheduleRes ManagePaymentScheduleRes { get; set; }
}
