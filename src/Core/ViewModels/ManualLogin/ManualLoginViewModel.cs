using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Helpers;
using Garmenix.Com.Models.ManualLogin;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels.ManualLogin;

/// <summary>Signs in with username and (already RSA-encrypted) password and keeps the tokens in <see cref="Session"/>.</summary>
public class ManualLoginViewModel
{
    public ObservableCollection<string> ManualLoginResponse { get; } = new();
    public ObservableCollection<string> ManualLoginErrorResponse { get; } = new();
    public ICommand ManualLoginCommand { get; }

    public ManualLoginViewModel()
    {
        ManualLoginCommand = new Command(async request =>
        {
            var login = (LoginRequest)request;
            try
            {
                var tokens = await ApiClient.PostAsync<LoginResponse>(Routes.Login, login);
                Session.AccessToken = tokens.AccessToken;
                Session.RefreshToken = tokens.RefreshToken;
                Session.UserName = login.Username;
                Results.Reset(ManualLoginErrorResponse);
                Results.Show(ManualLoginResponse, "Success");
            }
            catch (ApiException ex) when (ex.StatusCode == 401)
            {
                // Refused credentials are an answer, not a failure: the screen reads any answer
                // but "Success" as invalid credentials.
                Results.Show(ManualLoginResponse, ex.Message);
            }
            catch (ApiException ex)
            {
                Results.Show(ManualLoginErrorResponse, ex.Message);
            }
        });
    }
}
