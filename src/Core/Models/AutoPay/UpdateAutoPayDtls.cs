/*
 * The account and user an AutoPay update is made for, with the new setup in AutoPayInfo.
 */
namespace Garmenix.Com.Models.AutoPay;

public class UpdateAutoPayDtls
{
    public string AccountId { get; set; }
    public AutoPayInfo AutoPayInfo { get; set; }
    public string CssUser { get; set; }
    public string EmailAddress { get; set; }
    public string PersonId { get; set; }
    public string UserName { get; set; }
}
