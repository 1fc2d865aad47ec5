/*
 * Wraps ManagePaymentScheduleReq, the holder of the add, cancel and update payloads.
 */
namespace Garmenix.Com.Models.BillPayment;

public class ManagePaymentScheduleRequest
{
    public ManagePaymentScheduleReq ManagePaymentScheduleReq { get; set; }
}
