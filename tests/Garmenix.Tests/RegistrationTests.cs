/*
 * Registers account 1000000003 from a restarted app: name, the last four SSN digits, an email
 * code, then username and password rules, ending with a sign-in that shows the new account. The
 * correct code is read from the server's log of sent email.
 */
using System.Text.RegularExpressions;
using Garmenix.UtilityApi;

namespace Garmenix.Tests;

public class RegistrationTests
{
    /// <summary>
    /// The keypad buttons are named by digit word, so index 7 gives "Seven" and the id buttonSeven.
    /// </summary>
    static readonly string[] Digits = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine" };

    [Fact]
    public void NewUserRegistersAnUnregisteredAccountThenSignsIn()
    {
        var app = AppHost.Restarted();
        app.Execute("tap register");
        app.Execute("type accountId 1000000003");
        app.Execute("type firstName Robert");
        app.Execute("type lastName Garcia");
        var verify = app.Execute("tap nextButton");
        Assert.Contains("label=\"Last 4 digits of Social Security Number\"", verify);
        Assert.Contains("#firstPersonNameLabel \"Robert Garcia\"", verify);

        app.Execute("type ssn 4321");
        app.Execute("tap nextPage");
        app.Execute("type emailId r.garcia@example.com");
        app.Execute("tap sendCode");
        app.Execute("tap entercode");
        var wrong = "";
        // Six taps of Zero fill the code, and the screen after the last tap shows it refused.
        for (var i = 0; i < 6; i++)
        {
            wrong = app.Execute("tap buttonZero");
        }
        Assert.Contains("#textViewErrorMessage \"The verification code is incorrect.\"", wrong);

        // The six-digit code is taken from the logged email sent to this address.
        var code = Regex.Match(string.Join("\n", UtilityApiServer.Log), @"EMAIL to r\.garcia@example\.com: .* is (\d{6})").Groups[1].Value;
        var form = "";
        foreach (var digit in code)
        {
            // Subtracting '0' turns a digit character into its index, so '4' gives "Four".
            form = app.Execute("tap button" + Digits[digit - '0']);
        }
        Assert.DoesNotContain("#checked_eight_character", form);
        app.Execute("type et_user rgar");
        app.Execute("type et_password Garcia#2024");
        app.Execute("type et_confirm_password Garcia#2024");
        // "rgar" has four characters, below the six-character minimum.
        Assert.Contains("\"Usernames must be 6-20 chars in length and contain no special chars.\"", app.Execute("tap confirmSubmit_button"));

        app.Execute("type et_user jsmith");
        // jsmith is an existing user, so the name is refused as taken.
        Assert.Contains("#tv_error_message \"That username is already taken. Please choose another.\"", app.Execute("tap confirmSubmit_button"));

        app.Execute("type et_user rgarcia");
        var done = app.Execute("tap confirmSubmit_button");
        Assert.Contains("#sucessMessage \"Your online profile has been created.\"", done);
        Assert.Contains("#userNameTextInput \"rgarcia\"", done);

        app.Execute("tap LogInButton");
        app.Execute("tap btnLogin");
        app.Execute("type etxt_username rgarcia");
        app.Execute("type etxt_password Garcia#2024");
        app.Execute("tap btn_login");
        var home = app.Execute("dialog Skip");
        Assert.Contains("#currentAccountNum \"Account: 1000000003\"", home);
    }
}
