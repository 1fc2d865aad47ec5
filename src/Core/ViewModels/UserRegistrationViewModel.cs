/*
 * Wires seven sign-up steps through one helper: each command posts its own request type to its
 * route and shows the single answer in its own collection. All steps report API failures and empty
 * answers to one shared errorResponse, and any step's success clears it, so the screen sees only
 * the latest step's error. The view model keeps no state between steps and enforces no order among
 * them.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.UserRegistration;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels;

/// <summary>The sign-up flow: find the account holder, verify identity, pick username and email, confirm the email, create the profile.</summary>
public class UserRegistrationViewModel
{
    public ObservableCollection<UserAuthenticationResponse> userAuthenticationResponse { get; } = new();
    public ObservableCollection<SsnResponse> ssnResponse { get; } = new();
    public ObservableCollection<ValidateUsernameResponseVo> validateUsernameResponseVo { get; } = new();
    public ObservableCollection<ValidateEmailAddressResponse> ValidateEmailAddressResponse { get; } = new();
    public ObservableCollection<SendVerificationCodeResponseVo> sendVerificationCodeResponse { get; } = new();
    public ObservableCollection<VerifyCodeResponse> verifyCodeReponse { get; } = new();
    public ObservableCollection<CreateGARMENIXCustomerProfileResponse3> completeProfileResponse { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();

    public ICommand UserAuthenticationCommand { get; }
    public ICommand SSNCommand { get; }
    public ICommand UsernameAvailabilityCommand { get; }
    public ICommand ValidateEmailAddressCommand { get; }
    public ICommand SendVerificationCodeCommand { get; }
    public ICommand SendAutenticateCodeCommand { get; }
    public ICommand CompleteUserProfileCommand { get; }

    public UserRegistrationViewModel()
    {
        UserAuthenticationCommand = Post<UserAuthenticationRequest, UserAuthenticationResponse>(Routes.RegistrationAuthenticate, userAuthenticationResponse);
        SSNCommand = Post<SSNRequest, SsnResponse>(Routes.RegistrationVerifyAccount, ssnResponse);
        UsernameAvailabilityCommand = Post<ValidateUsernameRequest, ValidateUsernameResponseVo>(Routes.RegistrationValidateUsername, validateUsernameResponseVo);
        ValidateEmailAddressCommand = Post<ValidateEmailAddressRequest, ValidateEmailAddressResponse>(Routes.RegistrationValidateEmail, ValidateEmailAddressResponse);
        SendVerificationCodeCommand = Post<SendVerificationCodetRequest, SendVerificationCodeResponseVo>(Routes.SendVerificationCode, sendVerificationCodeResponse);
        SendAutenticateCodeCommand = Post<VerifyCodeRequest, VerifyCodeResponse>(Routes.VerifyCode, verifyCodeReponse);
        CompleteUserProfileCommand = Post<CompleteUserProfileRequest, CreateGARMENIXCustomerProfileResponse3>(Routes.RegistrationCompleteProfile, completeProfileResponse);
    }

    /// <summary>
    /// Builds one command from a request type, a route and a target collection. The argument is
    /// cast to TRequest when the call runs, and each success replaces the target's previous answer.
    /// Adding a step takes one more collection, one more command and one line in the constructor.
    /// </summary>
    private Command Post<TRequest, TResponse>(string route, ObservableCollection<TResponse> target) =>
        new Command(request => Results.Call(
            () => ApiClient.PostAsync<TResponse>(route, (TRequest)request),
            response => Results.Show(target, response),
            errorResponse));
}
