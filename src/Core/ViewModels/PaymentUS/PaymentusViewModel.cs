using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.PaymentUS;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.PaymentUS;

/// <summary>Asks for the payment processor page of a mode: "E" enroll autopay, "D" change autopay, "P" pay now, "S" edit a scheduled payment.</summary>
public class PaymentusViewModel
{
    public ObservableCollection<PaymentusUrlResponse> GetPaymentusUrlResponses { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ICommand GetPaymentusUrlCommand { get; }

    public PaymentusViewModel()
    {
        GetPaymentusUrlCommand = new Command(mode => Results.Call(
            () => ApiClient.GetAsync<PaymentusUrlResponse>(Results.Query(Routes.PaymentusUrl, ("accountId", Session.AccountId), ("mode", (string)mode))),
            page => Results.Show(GetPaymentusUrlResponses, page),
            errorResponse));
    }
}
