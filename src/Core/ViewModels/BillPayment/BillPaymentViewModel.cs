/*
 * Reads the last-used bank account for Session.AccountId and shows the answer in
 * LastUsedBankAccountResponses, with errorResponse as the error collection. Nothing is cached or
 * flagged in the session, so callers read the shown collection.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Reads the bank account the account paid with last.</summary>
public class BillPaymentViewModel
{
    public ObservableCollection<LastUsedBankAccountResponse> LastUsedBankAccountResponses { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ICommand LastUsedBankAccountCommand { get; }

    public BillPaymentViewModel()
    {
        // The parameter is ignored; the account comes from the session at the moment the command
        // runs.
        LastUsedBankAccountCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<LastUsedBankAccountResponse>(Results.Query(Routes.LastUsedBankAccount, ("accountId", Session.AccountId))),
            response => Results.Show(LastUsedBankAccountResponses, response),
            errorResponse));
    }
}
