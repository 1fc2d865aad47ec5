/*
 * Dashboard summary for one account: identifiers, balance and due date, the latest BillDetails
 * from the ViewBill models, and a PremiseDetailsList that nests service details per premise. Flags
 * come in two forms: CashOnly and IsOnSeasHold are strings, while the other Is properties are
 * bools.
 */
using Garmenix.Com.Models.ViewBill;

namespace Garmenix.Com.Models.Dashboard;

public class AccountDashboardResponse
{
    public string AccountId { get; set; }
    public string FriendlyName { get; set; }
    public string Address { get; set; }
    public string PersonId { get; set; }
    public string PremiseId { get; set; }
    public string SaId { get; set; }
    public string SpId { get; set; }
    public string SaStartDate { get; set; }
    public string CustomerClass { get; set; }
    public string CurrentBalance { get; set; }
    public string DueDate { get; set; }
    public BillDetails LatestBillDetails { get; set; }
    public string CashOnly { get; set; }
    public string DelinquentDebit { get; set; }
    public string LastPaymentDate { get; set; }
    public string IsOnSeasHold { get; set; }
    /// <summary>
    /// These bools read false whenever they are not set, so false alone cannot tell an unset value
    /// from a real one.
    /// </summary>
    public bool IsAccountDisconnected { get; set; }
    public bool IsAutoPayEligibleAndEnabled { get; set; }
    public bool IsAutoPaySetupAndEnabled { get; set; }
    public bool IsEnrolledInBudget { get; set; }
    public bool IsSeveranceActive { get; set; }
    public string SeveranceStartDate { get; set; }
    public string BarcodeStr { get; set; }
    public string BillPdfUrl { get; set; }
    public List<PremiseDetails> PremiseDetailsList { get; set; }
}
