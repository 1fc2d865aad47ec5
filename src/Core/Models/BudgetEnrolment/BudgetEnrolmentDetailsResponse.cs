namespace Garmenix.Com.Models.BudgetEnrolment;

/// <summary>
/// Outermost budget response, holding GetBudgetEnrolmentDetailsResponse and then the result.
/// </summary>
public class BudgetEnrolmentDetailsResponse
{
    public GetBudgetEnrolmentDetailsResponse GetBudgetEnrolmentDetailsResponse { get; set; }
}
