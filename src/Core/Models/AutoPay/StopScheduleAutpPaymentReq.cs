/*
 * Account, bill and user fields of a pause-AutoPay request, all strings, innermost in
 * PauseAutoPayRequest.
 */
namespace Garmenix.Com.Models.AutoPay;

public class StopScheduleAutpPaymentReq
{
    public string AccountId { get; set; }
    public string BillId { get; set; }
    public string CSSUser { get; set; }
    public string EmailAddress { get; set; }
    public string PersonId { get; set; }
    public string UserName { get; set; }
}
