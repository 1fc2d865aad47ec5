/*
 * Root of the AutoPay update response, nesting down to AutoPayResInfo.
 */
namespace Garmenix.Com.Models.AutoPay;

public class UpdateAutoPayResponse
{
    public ManageAutoPaySetupResponse ManageAutoPaySetupResponse { get; set; }
}
