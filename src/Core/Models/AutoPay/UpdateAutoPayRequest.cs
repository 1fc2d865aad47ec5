/*
 * Root of the AutoPay update request, nesting down to UpdateAutoPayDtls.
 */
namespace Garmenix.Com.Models.AutoPay;

public class UpdateAutoPayRequest
{
    public ManageAutoPaySetupRequest ManageAutoPaySetupRequest { get; set; }
}
