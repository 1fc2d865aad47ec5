namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Check result in which IsMatchFound is a string, not a bool.
/// </summary>
public class ValidateBankAccountInfoRes
{
    public string IsMatchFound { get; set; }
}
