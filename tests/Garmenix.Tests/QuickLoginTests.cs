/*
 * Tests each quick-login option by driving a device host of its own: SignedIn builds the host on a
 * fresh storage folder, signs in as jsmith and picks an option in the login-option dialog. Each
 * test then sets the option up with taps, restarts the app and checks that the stored option opens
 * the dashboard. A restart starts a new app process in which only the storage folder lasts, so
 * whatever carries over must come from there. Keypad taps digits on any keypad by its key-name
 * prefix and returns the screen after the last tap.
 */
using Garmenix.Device;

namespace Garmenix.Tests;

/// <summary>
/// Quick login after a restart. Each test runs on a device of its own, so the login option it
/// stores does not reach the other tests' device.
/// </summary>
public class QuickLoginTests
{
    [Fact]
    public void PasscodeIsConfirmedThenOpensTheDashboardAfterRestart()
    {
        // The folder is made here, not in SignedIn, so the test can read the shared_prefs files
        // afterwards.
        var storage = Path.Combine(Path.GetTempPath(), "garmenix-quicklogin-" + Guid.NewGuid().ToString("N"));
        var app = SignedIn(33, "Create passcode", storage);
        // The first entry uses keys named numberN; the confirm step that follows uses buttonN.
        Keypad(app, "number", "1234");
        app.Execute("tap btnSubmit");
        var prefs = Path.Combine(storage, "shared_prefs");
        // The digits must not appear as plain text in any prefs file; a missing folder is read as
        // empty text.
        Assert.DoesNotContain("1234", Directory.Exists(prefs) ? string.Concat(Directory.GetFiles(prefs).Select(File.ReadAllText)) : "");
        Keypad(app, "button", "1235");
        Assert.Contains("toast: Incorrect passcode", app.Execute("tap btnSubmit"));
        Keypad(app, "button", "1234");
        Assert.Contains("activity: HomePageDummyActivity", app.Execute("tap btnSubmit"));

        // After a restart the app asks for the stored passcode instead of showing the landing
        // screen.
        var passcode = app.Execute("restart");
        Assert.Contains("#txtConfirmPasscode \"Enter passcode\"", passcode);
        // A wrong passcode only shows a toast; Not now falls back to the landing screen's Log in.
        Assert.Contains("toast: Incorrect passcode", Keypad(app, "button", "1111"));
        Assert.Contains("#btnLogin \"Log in\"", app.Execute("tap btnNotNow"));

        // Not now left the passcode stored, so the next start asks for it again.
        app.Execute("restart");
        Assert.Contains("#currentAccountNum \"Account: 1000000001\"", Keypad(app, "button", "1234"));
    }

    [Fact]
    public void PasscodeKeypadDeletesADigitAndStartsAgainAfterBack()
    {
        var app = SignedIn(33, "Create passcode");
        app.Execute("tap number1");
        app.Execute("tap buttonDel");
        // Tapping 1, deleting it and entering 234 leaves three digits, so submitting is refused;
        // adding 5 makes 2345 and moves on to confirming.
        Keypad(app, "number", "234");
        Assert.Contains("toast: Please enter a 4-digit passcode.", app.Execute("tap btnSubmit"));
        app.Execute("tap number5");
        Assert.Contains("#txtConfirmPasscode \"Confirm passcode\"", app.Execute("tap btnSubmit"));

        // Back from confirming returns to a blank first entry, so 5678 is both entered and
        // confirmed.
        app.Execute("back");
        Keypad(app, "number", "5678");
        app.Execute("tap btnSubmit");
        Keypad(app, "button", "5678");
        Assert.Contains("activity: HomePageDummyActivity", app.Execute("tap btnSubmit"));
    }

    [Fact]
    public void BiometricLoginOpensTheDashboardAfterRestart()
    {
        var app = SignedIn(33, "Use biometrics");
        app.Execute("tap buttonUseBiometric");
        var ready = app.Execute("finger ok");
        Assert.Contains("#txtBiometricReady \"Biometric login is ready\"", ready);
        Assert.DoesNotContain("#buttonUseBiometric", ready);
        app.Execute("tap btnOk");

        Assert.Contains("dialog: Authentication / Confirm your identity to log in / buttons Cancel", app.Execute("restart"));
        Assert.Contains("Not recognized. Try again.", app.Execute("finger bad"));
        Assert.Contains("#currentAccountNum \"Account: 1000000001\"", app.Execute("finger ok"));
    }

    [Fact]
    public void FingerprintLoginBelowApi28OpensTheDashboardAfterRestart()
    {
        // API level 27 makes the app take its fingerprint path instead of the biometric prompt.
        var app = SignedIn(27, "Use fingerprint");
        app.Execute("tap buttonTouchID");
        Assert.Contains("Fingerprint login is ready for next time.", app.Execute("finger ok"));
        app.Execute("tap buttonOk");

        Assert.Contains("activity: LoginWithFingerprintActivity", app.Execute("restart"));
        // On this path a failed finger shows a retry dialog that also offers Manual login.
        Assert.Contains("dialog: Try again / Authenticate to proceed / buttons Cancel | Manual login", app.Execute("finger bad"));
        Assert.Contains("#currentAccountNum \"Account: 1000000001\"", app.Execute("finger ok"));
    }

    [Fact]
    public void SettingsChangeThePasscodeAndTurnQuickLoginOff()
    {
        var app = SignedIn(33, "Create passcode");
        Keypad(app, "number", "1234");
        app.Execute("tap btnSubmit");
        Keypad(app, "button", "1234");
        app.Execute("tap btnSubmit");
        app.Execute("tap nav_settings");
        Assert.Matches("#change_passcode_layout\n +TextView #changePasscodeTextview \"Change passcode\"", app.Execute("tap llLoginSecurity"));

        // Changing the passcode first asks for the current one on the setPasscodeinlogin_ keypad;
        // 1111 does not match, 1234 leads on to a new passcode.
        Assert.DoesNotContain("#switch_settings_passcode", app.Execute("tap change_passcode_layout"));
        Assert.Contains("#switch_settings_passcode \"Use passcode\" [checked]", app.Execute("back"));
        app.Execute("tap change_passcode_layout");
        Keypad(app, "setPasscodeinlogin_", "1111");
        Assert.Contains("toast: The passcode does not match.", app.Execute("tap setPasscodeinlogin_proceed"));
        Keypad(app, "setPasscodeinlogin_", "1234");
        app.Execute("tap setPasscodeinlogin_proceed");
        Keypad(app, "number", "5678");
        app.Execute("tap btnSubmit");
        Keypad(app, "button", "5678");
        app.Execute("tap btnSubmit");

        app.Execute("restart");
        Assert.Contains("#currentAccountNum \"Account: 1000000001\"", Keypad(app, "button", "5678"));
        app.Execute("tap nav_settings");
        app.Execute("tap llLoginSecurity");
        // Unchecking the switch turns quick login off, so the next start shows the landing screen.
        Assert.Contains("toast: Quick login is off", app.Execute("check switch_settings_passcode"));
        Assert.Contains("#btnLogin \"Log in\"", app.Execute("restart"));
    }

    [Fact]
    public void PasscodeTurnedOnInSettingsSignsInAfterRestart()
    {
        var app = SignedIn(33, "Skip");
        app.Execute("tap nav_settings");
        app.Execute("tap llLoginSecurity");
        // Checking the switch while quick login is off opens the passcode keypad, which is filled
        // in twice.
        var keypad = app.Execute("check switch_settings_passcode");
        Assert.Contains("#setPasscodeinlogin_1", keypad);
        Assert.DoesNotContain("#switch_settings_passcode", keypad);
        Keypad(app, "setPasscodeinlogin_", "8642");
        app.Execute("tap Bl_Passcode_Submit");
        Keypad(app, "setPasscodeinlogin_", "8642");
        app.Execute("tap Bl_Passcode_Submit");

        Assert.Contains("#txtConfirmPasscode \"Enter passcode\"", app.Execute("restart"));
        Assert.Contains("#currentAccountNum \"Account: 1000000001\"", Keypad(app, "button", "8642"));
    }

    /// <summary>A device of its own at the given API level (and storage folder, if given), signed in as jsmith, with the given quick-login option chosen.</summary>
    static DeviceHost SignedIn(int apiLevel, string option, string storage = null)
    {
        // UtilityApiServer.Start returns the server that is already running, so every device in
        // the run shares one server and its data.
        var app = new DeviceHost(apiLevel, storage ?? Path.Combine(Path.GetTempPath(), "garmenix-quicklogin-" + Guid.NewGuid().ToString("N")));
        // Fresh storage holds no login option yet, so signing in must offer the choice.
        Assert.Contains("dialog: Choose a login option", AppHost.SignIn(app, "jsmith", "Sunny#2024"));
        // The dialog command takes the whole rest of the line, so options of several words such as
        // Create passcode work.
        app.Execute($"dialog {option}");
        return app;
    }

    /// <summary>Taps the digits on a keypad whose keys are PREFIX0..PREFIX9; returns the last screen.</summary>
    static string Keypad(DeviceHost app, string prefix, string digits)
    {
        // An empty digit string taps nothing and returns an empty string.
        var screen = "";
        foreach (var digit in digits)
        {
            // The prefix and the digit make the key name: prefix number and digits 12 tap number1,
            // then number2.
            screen = app.Execute($"tap {prefix}{digit}");
        }
        return screen;
    }
}
