/*
 * Holds the Output of a pause-AutoPay response, which carries its reference id.
 */
namespace Garmenix.Com.Models.AutoPay;

public class StopScheduleAutpPaymentRes
{
    public StopScheduleAutpPaymentOutput Output { get; set; }
}
