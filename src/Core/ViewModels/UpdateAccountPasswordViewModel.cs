/*
 * Posts the signed-in user's LoggedInUserDetails to the change-password route. The answer, typed
 * as the reset flow's ResetPasswordResponse, becomes the only item of response. An API failure or
 * an empty answer becomes the only message in ErrorResponse.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.ResetPassword;
using Garmenix.Com.Models.UpdateAccountPassword;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels;

/// <summary>Changes the signed-in user's password.</summary>
public class UpdateAccountPasswordViewModel
{
    public ObservableCollection<ResetPasswordResponse> response { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ICommand command { get; }

    public UpdateAccountPasswordViewModel()
    {
        command = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ResetPasswordResponse>(Routes.ChangePassword, (LoggedInUserDetails)request),
            answer => Results.Show(response, answer),
            ErrorResponse));
    }
}
