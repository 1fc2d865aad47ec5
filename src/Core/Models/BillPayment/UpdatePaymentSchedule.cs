namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Update payload for a scheduled payment found by ReferenceId, carrying the new PaymentAmount and
/// PaymentDate plus account and user identifiers as strings.
/// </summary>
public class UpdatePaymentSchedule
{
    public string AccountId { get; set; }
    public string CssUser { get; set; }
    public string EmailAddress { get; set; }
    public string PaymentAmount { get; set; }
    public string PaymentDate { get; set; }
    public string PersonId { get; set; }
    public string ReferenceId { get; set; }
    public string UserName { get; set; }
}
