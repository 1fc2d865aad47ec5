/*
 * Password-change payload with the user's identity and both the current and new password, sent
 * wrapped in LoggedInUserDetails.
 */
namespace Garmenix.Com.Models.UpdateAccountPassword;

public class ChangeUserPassword
{
    public string CSSUser { get; set; }
    public string CurrentPassword { get; set; }
    public string EmailAddress { get; set; }
    public string NewPassword { get; set; }
    public string UserName { get; set; }
}
