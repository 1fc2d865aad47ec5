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
        ManualLoginCommand = new Command(request =>
        {
            var login = (LoginRequest)request;
            return Results.Call(
                () => ApiClient.PostAsync<LoginResponse>(Routes.Login, login),
                tokens =>
                {
                    Session.AccessToken = tokens.AccessToken;
                    Session.RefreshToken = tokens.RefreshToken;
                    Session.UserName = login.Username;
                    Results.Show(ManualLoginResponse, "Success");
                },
                ManualLoginErrorResponse);
        });
    }
}
