/*
 * Runs the forgotten username, forgotten password and change password flows against seeded
 * accounts, reading mailed codes and messages from UtilityApiServer.Log. ResetPassword and
 * ChangePassword each return the screen shown after their final button. Both tests that change the
 * password set the seeded one back at the end, so later sign-ins with it still work. TypeCode
 * fills the six code boxes with one digit each.
 */
using System.Text.RegularExpressions;
using Garmenix.Device;
using Garmenix.UtilityApi;

namespace Garmenix.Tests;

/// <summary>Forgotten username, forgotten password and change password, on mlee, whose password each test puts back.</summary>
public class PasswordTests
{
    [Fact]
    public void ForgotUsernameMailsTheUsernameOfASeededEmail()
    {
        var app = AppHost.Restarted();
        app.Execute("tap btnLogin");
        app.Execute("tap txt_forgotUserName");

        // An empty email and an unknown one get different errors before the seeded address
        // succeeds.
        Assert.Contains("#tvErrorMessage \"Please enter your email address.\"", app.Execute("tap btn_continue"));
        app.Execute("type et_mail nobody@example.com");
        Assert.Contains("#tvErrorMessage \"No user has this email address\"", app.Execute("tap btn_continue"));

        app.Execute("type et_mail jane.smith@example.com");
        var confirmation = app.Execute("tap btn_continue");
        Assert.Contains("#txt_userEmailId \"jane.smith@example.com\"", confirmation);
        // The screen only shows the address again; the username is checked in the logged mail.
        Assert.Contains(UtilityApiServer.Log, line => line.EndsWith("EMAIL to jane.smith@example.com: your Garmenix username is jsmith"));
    }

    [Fact]
    public void ForgotPasswordChecksTheMailedCodeAndSetsTheNewPassword()
    {
        var app = AppHost.Restarted();
        var reset = ResetPassword(app, "Mesa!2025x", wrongCodeFirst: true);
        Assert.Contains("Password reset successful", reset);
        Assert.Contains("#textView2 \"For your security, we have sent a confirmation of this change to your email address.\"", reset);
        Assert.Contains("#textView3 \"Your password has been reset. You can now log in with your new password.\"", reset);
        app.Execute("tap buttonLogin");

        // Signing in with the new password reaches the login intent activity, which proves the
        // reset took effect.
        Assert.Contains("activity: IdamLoginIntentDataActivity", SignIn(app, "Mesa!2025x"));
        // Sets the seeded password back on a new app and skips the wrong-code step.
        ResetPassword(AppHost.Restarted(), "Desert!99", wrongCodeFirst: false);
    }

    [Fact]
    public void ChangePasswordStoresTheNewPassword()
    {
        AppHost.SignedIn(out var app, "mlee", "Desert!99");
        Assert.Matches("#llLoginSecurity\n +TextView \"Login and security\"", app.Execute("tap nav_settings"));
        Assert.Matches("#change_password_option\n +TextView #txtViewChngPass \"Update password\"", app.Execute("tap llLoginSecurity"));
        Assert.DoesNotContain("#include_loginSec_condition", app.Execute("tap txtViewChngPass"));
        // The typed current password is masked with one bullet per character: "Desert!99" has
        // nine, so nine bullets show.
        Assert.Contains("#et_loginSec_current \"•••••••••\"", app.Execute("type et_loginSec_current Desert!99"));
        var shown = app.Execute("tap tv_loginSec_currentshow");
        Assert.Contains("#et_loginSec_current \"Desert!99\"", shown);
        Assert.Contains("#tv_loginSec_currentshow \"Hide\"", shown);
        // The same helper is reused for each case; after an error it stays on the form and only
        // retypes the fields.
        Assert.Contains("#tvErrorMessage \"The new passwords do not match.\"", ChangePassword(app, "Desert!99", "Canyon#77a", "Canyon#77b"));
        Assert.Contains("#tvErrorMessage \"The current password is incorrect.\"", ChangePassword(app, "Wrong!111", "Canyon#77a", "Canyon#77a"));
        var updated = ChangePassword(app, "Desert!99", "Canyon#77a", "Canyon#77a");
        Assert.Contains("#textViewHeaderMessage \"Password updated\"", updated);
        Assert.Contains("#textViewUpdate \"For your security, we have sent a confirmation of this change to your email address.\"", updated);

        app = AppHost.Restarted();
        // After the change, the old password is refused at sign-in.
        Assert.Contains("The username or password is incorrect. Please try again.", SignIn(app, "Desert!99"));
        AppHost.SignedIn(out app, "mlee", "Canyon#77a");
        // Sets the seeded password back for later tests.
        Assert.Contains("Password updated", ChangePassword(app, "Canyon#77a", "Desert!99", "Desert!99"));
    }

    static string SignIn(DeviceHost app, string password) => AppHost.SignIn(app, "mlee", password);

    /// <summary>Forgot password from the sign-in form's second link with the code read from the server log; returns the last screen.</summary>
    static string ResetPassword(DeviceHost app, string password, bool wrongCodeFirst)
    {
        app.Execute("tap btnLogin");
        // Index 1 picks the second view with this id, the forgot-password link.
        app.Execute("tap txt_forgotUserName 1");
        app.Execute("type edittextEmail m.lee@example.com");
        app.Execute("tap buttonSubmit");
        var code = Regex.Match(UtilityApiServer.Log.Last(l => l.Contains("EMAIL to m.lee@example.com: your Garmenix verification code")), @"\d{6}$").Value;
        if (wrongCodeFirst)
        {
            // Makes a wrong code by raising the first digit by one, mod 10: "482913" becomes
            // "582913", and a leading 9 wraps to 0.
            Assert.Contains("#tvErrorMessage \"Incorrect verification code. Please try again.\"", TypeCode(app, (code[0] - '0' + 1) % 10 + code[1..]));
        }
        // With the right code, the condition layout is absent from the returned screen.
        Assert.DoesNotContain("#conditionLayout", TypeCode(app, code));
        app.Execute($"type inputNewpassword {password}");
        Assert.Contains("#textviewshowconfirmPswrd \"Show\"", app.Execute($"type inputconfirmpwd {password}"));
        // Show switches to Hide once tapped.
        Assert.Contains("#textviewshowconfirmPswrd \"Hide\"", app.Execute("tap textviewshowconfirmPswrd"));
        return app.Execute("tap buttonchangepwd");
    }

    static string TypeCode(DeviceHost app, string code)
    {
        var boxes = new[] { "otpCodeOne", "otpCodeTwo", "otpCodeThree", "otpCodeFour", "otpCodeFive", "otpCodeSix" };
        // Select is lazy, so Last runs each Execute in box order and returns the screen after the
        // sixth digit; a code shorter than six characters throws.
        return boxes.Select((box, i) => app.Execute($"type {box} {code[i]}")).Last();
    }

    /// <summary>Settings → login security → update password; returns the screen after the button.</summary>
    static string ChangePassword(DeviceHost app, string current, string next, string confirm)
    {
        // Opens the form only when it is not already on screen, so a call made after an error
        // reuses the open form.
        if (!app.Execute("screen").Contains("#et_loginSec_current"))
        {
            app.Execute("tap nav_settings");
            app.Execute("tap llLoginSecurity");
            app.Execute("tap change_password_option");
        }
        app.Execute($"type et_loginSec_current {current}");
        app.Execute($"type et_loginSec_new {next}");
        app.Execute($"type et_loginSec_confirm {confirm}");
        return app.Execute("tap btn_regName_next");
    }
}
