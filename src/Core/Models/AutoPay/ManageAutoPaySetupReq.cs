/*
 * Wraps UpdateAutoPayDtls, one level of the nested AutoPay update request.
 */
namespace Garmenix.Com.Models.AutoPay;

public class ManageAutoPaySetupReq
{
    public UpdateAutoPayDtls UpdateAutoPayDtls { get; set; }
}
