/*
 * Two independent validation commands, each posting its command parameter through Results.Call and
 * showing the answer in its own collection. Neither touches the session, and they need no order.
 * The routing-number call is given the lower-case errorResponse as its error collection, and the
 * bank-info call is given ValidateBankInfoErrorResponses.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Checks a routing number and a bank account before they are used for a payment.</summary>
public class BillDiffBankAcctViewModel
{
    public ObservableCollection<RoutingNumberResponse> RoutingNumberResponses { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ObservableCollection<ValidateBankInfoResponse> ValidateBankInfoResponses { get; } = new();
    public ObservableCollection<string> ValidateBankInfoErrorResponses { get; } = new();
    public ICommand ValidateRoutingNumberCommand { get; }
    public ICommand ValidateBankInfoCommand { get; }

    public BillDiffBankAcctViewModel()
    {
        // The parameter is cast to RoutingNumberRequest when Results.Call runs the request
        // function, and a parameter of any other type fails that cast.
        ValidateRoutingNumberCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<RoutingNumberResponse>(Routes.ValidateRoutingNumber, (RoutingNumberRequest)request),
            response => Results.Show(RoutingNumberResponses, response),
            errorResponse));
        ValidateBankInfoCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ValidateBankInfoResponse>(Routes.ValidateBankInfo, (ValidateBankInfoRequest)request),
            response => Results.Show(ValidateBankInfoResponses, response),
            ValidateBankInfoErrorResponses));
    }
}
