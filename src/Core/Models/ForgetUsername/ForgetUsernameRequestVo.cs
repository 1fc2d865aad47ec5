namespace Garmenix.Com.Models.ForgetUsername;

/// <summary>
/// Forgot-username request carrying only the EmailID.
/// </summary>
public class ForgetUsernameRequestVo
{
    public string EmailID { get; set; }
}
