/*
 * Wraps the AutoPayResInfo that ManageAutoPaySetupRes returns as MainData.
 */
namespace Garmenix.Com.Models.AutoPay;

public class AutoPayMainData
{
    public AutoPayResInfo AutoPayInfo { get; set; }
}
