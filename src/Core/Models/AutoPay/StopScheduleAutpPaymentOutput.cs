/*
 * Innermost part of the pause-AutoPay response, holding only a reference id.
 */
namespace Garmenix.Com.Models.AutoPay;

public class StopScheduleAutpPaymentOutput
{
    public string ReferenceId { get; set; }
}
