/*
 * Both commands run Submit, which casts the parameter to PaymentScheduleRequest, posts it to the
 * payment-schedule route and shows the answer in PaymentScheduleResponseData. A new payment and a
 * change differ only in the request the caller passes.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.BillPayment;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.BillPayment;

/// <summary>Schedules a new payment or changes a scheduled one.</summary>
public class BillPaymentConfirmViewModel
{
    public ObservableCollection<PaymentScheduleResponse> PaymentScheduleResponseData { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ICommand BillPaymentConfirmCommand { get; }
    public ICommand BillPaymentModifyCommand { get; }

    public BillPaymentConfirmViewModel()
    {
        // Two command properties share one handler, so a screen bound to either name behaves the
        // same, and any change to Submit changes both.
        BillPaymentConfirmCommand = new Command(Submit);
        BillPaymentModifyCommand = new Command(Submit);
    }

    private Task Submit(object request) => Results.Call(
        () => ApiClient.PostAsync<PaymentScheduleResponse>(Routes.ManagePaymentSchedule, (PaymentScheduleRequest)request),
        response => Results.Show(PaymentScheduleResponseData, response),
        errorResponse);
}
