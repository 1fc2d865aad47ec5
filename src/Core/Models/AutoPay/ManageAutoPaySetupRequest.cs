/*
 * Wraps ManageAutoPaySetupReq; UpdateAutoPayRequest holds this at its root.
 */
namespace Garmenix.Com.Models.AutoPay;

public class ManageAutoPaySetupRequest
{
    public ManageAutoPaySetupReq ManageAutoPaySetupReq { get; set; }
}
