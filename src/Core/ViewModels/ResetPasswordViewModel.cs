/*
 * Drives three steps of a password reset, each posting its request and showing the single answer
 * in its own collection. Sending a code reports failures to ResendCodeErrorResponse and then
 * copies the message into ErrorResponse, so both screens see it. Validation and reset report to
 * ErrorResponse directly. Each successful step clears only the error collection it was given.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.ResetPassword;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels;

/// <summary>The forgotten-password flow: send a code, check it, set the new password.</summary>
public class ResetPasswordViewModel
{
    public ObservableCollection<SendVerificationCodeResult> VerificationCodeResponse { get; } = new();
    public ObservableCollection<VerifyCodeForResetResponse> ValidateCodeReponse { get; } = new();
    public ObservableCollection<ResetPasswordResponse> ResetPasswordResponse { get; } = new();
    public ObservableCollection<string> ErrorResponse { get; } = new();
    public ObservableCollection<string> ResendCodeErrorResponse { get; } = new();

    public ICommand SendVerificationCodeForResetPasswordCommand { get; }
    public ICommand ValidateVerificationCodeCommand { get; }
    public ICommand Resetpasswordcommand { get; }

    public ResetPasswordViewModel()
    {
        SendVerificationCodeForResetPasswordCommand = new Command(async request =>
        {
            // The email screen watches ErrorResponse, the code screen's resend link ResendCodeErrorResponse.
            await Results.Call(
                () => ApiClient.PostAsync<SendVerificationCodeResult>(Routes.ResetPasswordSendCode, (SendVerificationCodeRequestResetPassword)request),
                response => Results.Show(VerificationCodeResponse, response),
                ResendCodeErrorResponse);
            // Results.Call clears ResendCodeErrorResponse on success, so a non-empty collection
            // here means this call failed. The copy replaces any earlier ErrorResponse message,
            // and a successful send leaves ErrorResponse as it was.
            if (ResendCodeErrorResponse.Count > 0)
            {
                Results.Show(ErrorResponse, ResendCodeErrorResponse[0]);
            }
        });
        // The argument must be a ValidateVerificationCodeRequest. A successful check clears
        // ErrorResponse, including a message the send step copied there.
        ValidateVerificationCodeCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<VerifyCodeForResetResponse>(Routes.ResetPasswordValidateCode, (ValidateVerificationCodeRequest)request),
            response => Results.Show(ValidateCodeReponse, response),
            ErrorResponse));
        Resetpasswordcommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ResetPasswordResponse>(Routes.ResetPassword, (ResetUserPasswordRequest)request),
            response => Results.Show(ResetPasswordResponse, response),
            ErrorResponse));
    }
}
