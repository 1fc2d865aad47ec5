/*
 * One read command that queries budget-billing eligibility for Session.AccountId. On success it
 * caches the answer, sets Session.IsBudgetEnrolmentApiLoaded and shows it in SuccessResponse, with
 * ErrorResponse as the error collection. No command here enrols the account.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.BudgetEnrolment;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BudgetEnrolment;

/// <summary>Reads whether the account may join budget billing into Session.BudgetEnrolmentResponseCache.</summary>
public class BudgetEnrolmentDetailsViewModel
{
    public ObservableCollection<BudgetEnrolmentDetailsResponse> SuccessResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand GetBudgetEnrolmentDataCommand { get; }

    public BudgetEnrolmentDetailsViewModel()
    {
        GetBudgetEnrolmentDataCommand = new Command(_ => Results.Call(
            () => ApiClient.GetAsync<BudgetEnrolmentDetailsResponse>(Results.Query(Routes.BudgetEnrolment, ("accountId", Session.AccountId))),
            budget =>
            {
                // The flag is raised only after the answer has gone to Results.Cache, so code that
                // checks the flag first never sees it set before the cache write.
                Results.Cache(Session.BudgetEnrolmentResponseCache, budget);
                Session.IsBudgetEnrolmentApiLoaded = true;
                Results.Show(SuccessResponse, budget);
            },
            ErrorResponse));
    }
}
