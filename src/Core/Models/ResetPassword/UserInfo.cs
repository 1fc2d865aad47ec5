namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Reset payload holding CSSUser, EmailAddress and Password as strings.
/// </summary>
public class UserInfo
{
    public string CSSUser { get; set; }
    public string EmailAddress { get; set; }
    public string Password { get; set; }
}
