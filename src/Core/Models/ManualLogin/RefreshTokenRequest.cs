namespace Garmenix.Com.Models.ManualLogin;

/// <summary>
/// Carries a RefreshToken of the same kind that LoginResponse holds.
/// </summary>
public class RefreshTokenRequest
{
    public string RefreshToken { get; set; }
}
