/*
 * Posts the UpdateEmailRequest passed as the command parameter and shows the answer in
 * SuccessResponse, with ErrorResponse as the error collection. Session.emailId is not changed
 * here.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.ContactInfo;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.ContactInfo;

/// <summary>Changes the user's email address.</summary>
public class UpdateEmailAddressViewModel
{
    public ObservableCollection<UpdateEmailResponse> SuccessResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand UpdateEmailAddressCommand { get; }

    public UpdateEmailAddressViewModel()
    {
        // The cast to UpdateEmailRequest happens only when Results.Call invokes the request
        // function.
        UpdateEmailAddressCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<UpdateEmailResponse>(Routes.UpdateEmail, (UpdateEmailRequest)request),
            response => Results.Show(SuccessResponse, response),
            ErrorResponse));
    }
}
