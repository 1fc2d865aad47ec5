namespace Garmenix.Com.Models.BillPayment;

/// <summary>
/// Arrangement processing result holding eligibility, outstanding balance, reason message,
/// reference and task status, all as strings, plus lists of installment options and service task
/// types.
/// </summary>
public class ProcessPaymentArrangementRes
{
    public string EligibleInstallments { get; set; }
    public List<EligInstAmtDetails> EligInstAmtDetailsList { get; set; }
    public string IsEligible { get; set; }
    public string OutstandingBalance { get; set; }
    public string ReasonMessage { get; set; }
    public string ReferenceId { get; set; }
    public string ServiceTaskStatus { get; set; }
    public List<ServiceTaskTypeItem> ServiceTaskTypeList { get; set; }
}
