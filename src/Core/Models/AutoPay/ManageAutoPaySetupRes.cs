/*
 * Wraps AutoPayMainData, one level inside the nested AutoPay update response.
 */
namespace Garmenix.Com.Models.AutoPay;

public class ManageAutoPaySetupRes
{
    public AutoPayMainData MainData { get; set; }
}
