/*
 * Two commands around payment arrangements. The read fetches eligibility for Session.AccountId,
 * caches it and sets IsReadPayArrangementApiLoaded before showing it. The update posts an
 * UpdatePaymentArrangementRequest and only shows the answer. Both answers share the
 * ProcessPayArrangementResponse type but go to separate collections, and so do their errors.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Payment arrangements: reads the account's eligibility (kept in Session.ReadPayArngmtResponseCache) and submits one.</summary>
public class ReadProcessPaymentViewModel
{
    public ObservableCollection<ProcessPayArrangementResponse> CheckPAStatusResponses { get; } = new();
    public ObservableCollection<string> CheckPAStatusErrorResponse { get; } = new();
    public ObservableCollection<ProcessPayArrangementResponse> ProcessPayArrangementResponses { get; } = new();
    public ObservableCollection<string> ProcessPAErrorResponse { get; } = new();
    public ICommand ReadProcessPaymentCommand { get; }
    public ICommand UpdatePaymentArrangementCommand { get; }

    public ReadProcessPaymentViewModel()
    {
        ReadProcessPaymentCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<ProcessPayArrangementResponse>(Results.Query(Routes.PaymentArrangementEligibility, ("accountId", Session.AccountId))),
            status =>
            {
                // The cache and the flag are set before the answer is added to
                // CheckPAStatusResponses, so observers of that collection see a filled session.
                Results.Cache(Session.ReadPayArngmtResponseCache, status);
                Session.IsReadPayArrangementApiLoaded = true;
                Results.Show(CheckPAStatusResponses, status);
            },
            CheckPAStatusErrorResponse));
        // The update leaves Session.ReadPayArngmtResponseCache unchanged; it keeps the earlier
        // eligibility answer until ReadProcessPaymentCommand runs again.
        UpdatePaymentArrangementCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ProcessPayArrangementResponse>(Routes.ProcessPaymentArrangement, (UpdatePaymentArrangementRequest)request),
            response => Results.Show(ProcessPayArrangementResponses, response),
            ProcessPAErrorResponse));
    }
}
