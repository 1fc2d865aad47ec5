/*
 * Middle layer of the pause response, wrapping StopScheduleAutpPaymentRes.
 */
namespace Garmenix.Com.Models.AutoPay;

public class StopScheduledAutoPaymentResponse
{
    public StopScheduleAutpPaymentRes StopScheduleAutpPaymentRes { get; set; }
}
