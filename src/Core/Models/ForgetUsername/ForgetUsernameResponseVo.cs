namespace Garmenix.Com.Models.ForgetUsername;

/// <summary>
/// Forgot-username result with a bool IsSuccess and a ReturnMessage.
/// </summary>
public class ForgetUsernameResponseVo
{
    public bool IsSuccess { get; set; }
    public string ReturnMessage { get; set; }
}
