namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Outermost bank check request, holding ValidateBankAccountInfoRequest.
/// </summary>
public class ValidateBankInfoRequest
{
    public ValidateBankAccountInfoRequest ValidateBankAccountInfoRequest { get; set; }
}
