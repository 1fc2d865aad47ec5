namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Arrangement request payload holding account, person and user identifiers, the eligible and
/// selected installment counts, the installment amount and the chosen service task type, all as
/// strings.
/// </summary>
public class UpdatePaymentArrangement
{
    public string AccountId { get; set; }
    public string CssUser { get; set; }
    public string EligibleInstallments { get; set; }
    public string EmailAddress { get; set; }
    public string InstallmentAmount { get; set; }
    public string PersonId { get; set; }
    public string SelectedInstallments { get; set; }
    public string SelectedServiceTaskType { get; set; }
    public string UserName { get; set; }
}
