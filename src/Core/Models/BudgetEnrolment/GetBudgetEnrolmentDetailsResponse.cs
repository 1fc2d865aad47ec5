namespace Garmenix.Com.Models.BudgetEnrolment;

/// <summary>
/// Wraps GetBudgetEnrolmentDetailsRes one level under BudgetEnrolmentDetailsResponse.
/// </summary>
public class GetBudgetEnrolmentDetailsResponse
{
    public GetBudgetEnrolmentDetailsRes GetBudgetEnrolmentDetailsRes { get; set; }
}
