/*
 * Wraps ManageAutoPaySetupRes; UpdateAutoPayResponse holds this at its root.
 */
namespace Garmenix.Com.Models.AutoPay;

public class ManageAutoPaySetupResponse
{
    public ManageAutoPaySetupRes ManageAutoPaySetupRes { get; set; }
}
