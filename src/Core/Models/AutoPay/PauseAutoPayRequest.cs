/*
 * Outer request that pauses AutoPay, wrapping StopScheduledAutoPaymentRequest and then
 * StopScheduleAutpPaymentReq.
 */
namespace Garmenix.Com.Models.AutoPay;

public class PauseAutoPayRequest
{
    public StopScheduledAutoPaymentRequest StopScheduledAutoPaymentRequest { get; set; }
}
