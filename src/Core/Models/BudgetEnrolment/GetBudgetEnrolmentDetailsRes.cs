namespace Garmenix.Com.Models.BudgetEnrolment;

/// <summary>
/// Budget result whose EligibleForBudget flag is a string, not a bool.
/// </summary>
public class GetBudgetEnrolmentDetailsRes
{
    public string EligibleForBudget { get; set; }
}
