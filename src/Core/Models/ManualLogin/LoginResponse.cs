namespace Garmenix.Com.Models.ManualLogin;

/// <summary>
/// Login result holding an AccessToken and a RefreshToken.
/// </summary>
public class LoginResponse
{
    public string AccessToken { get; set; }
    public string RefreshToken { get; set; }
}
