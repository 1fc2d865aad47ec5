namespace Garmenix.Com.Models.ResetPassword;

/// <summary>
/// Password reset result given as a single bool IsSuccess.
/// </summary>
public class ResetPasswordResponse
{
    public bool IsSuccess { get; set; }
}
