namespace Garmenix.Com.Models.ManualLogin;

/// <summary>
/// Login credentials, with Username and Password as plain strings.
/// </summary>
public class LoginRequest
{
    public string Password { get; set; }
    public string Username { get; set; }
}
