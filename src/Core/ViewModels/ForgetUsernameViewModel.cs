/*
 * Posts the ForgetUsernameRequestVo passed as the command parameter and shows the answer in
 * forgetUsernameResponse, with errorResponse as the error collection. No session value is read or
 * written.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Garmenix.Com.Models.ForgetUsername;
using Garmenix.Com.Services;

namespace Garmenix.Com.ViewModels;

/// <summary>Asks the server to email the username that belongs to an address.</summary>
public class ForgetUsernameViewModel
{
    public ObservableCollection<ForgetUsernameResponseVo> forgetUsernameResponse { get; } = new();
    public ObservableCollection<string> errorResponse { get; } = new();
    public ICommand SendUsernameToEmailIDCommand { get; }

    public ForgetUsernameViewModel()
    {
        // A parameter of any other type fails the cast when Results.Call runs the request
        // function.
        SendUsernameToEmailIDCommand = new Command(request => Results.Call(
            () => ApiClient.PostAsync<ForgetUsernameResponseVo>(Routes.ForgetUsername, (ForgetUsernameRequestVo)request),
            response => Results.Show(forgetUsernameResponse, response),
            errorResponse));
    }
}
