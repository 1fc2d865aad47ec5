/*
 * Middle layer of the pause request, wrapping StopScheduleAutpPaymentReq.
 */
namespace Garmenix.Com.Models.AutoPay;

public class StopScheduledAutoPaymentRequest
{
    public StopScheduleAutpPaymentReq StopScheduleAutpPaymentReq { get; set; }
}
