namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Carries UserInfo in the resetUserPassword property.
/// </summary>
public class ResetUserPasswordRequest
{
    public UserInfo resetUserPassword { get; set; }
}
