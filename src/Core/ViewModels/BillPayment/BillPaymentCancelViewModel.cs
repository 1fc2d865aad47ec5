/*
 * Posts a PaymentScheduleRequest to the same route the confirm screen uses and shows the answer;
 * the only difference from scheduling lies in the request the screen passes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Cancels a scheduled payment.</summary>
public class BillPaymentCancelViewModel
{
    public ObservableCollection<PaymentScheduleResponse> PaymentScheduleResponseData { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ICommand BillPaymentCancelCommand { get; }

    public BillPaymentCancelViewModel()
    {
        // Session.PaymentScheduleResponseCache is left as it was until GetPaymentScheduleDetails
        // reads the schedule again.
        BillPaymentCancelCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<PaymentScheduleResponse>(Routes.ManagePaymentSchedule, (PaymentScheduleRequest)request),
            response => Results.Show(PaymentScheduleResponseData, response),
            errorResponse));
    }
}
