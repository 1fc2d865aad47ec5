/*
 * Outer pause-AutoPay response; its reference id is reached through
 * StopScheduledAutoPaymentResponse, StopScheduleAutpPaymentRes and Output.
 */
namespace Garmenix.Com.Models.AutoPay;

public class PauseAutoPayResponse
{
    public StopScheduledAutoPaymentResponse StopScheduledAutoPaymentResponse { get; set; }
}
