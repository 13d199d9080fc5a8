/*
 * Starts the app headless through the same entry point as on a device, once each in German and
 * English UI culture. The texts of its first page must be the login page's, in that language and
 * in the given order.
 */
using System.Globalization;
using de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.Views;
using MauiHost;

namespace App.Tests;

/// <summary>
/// Job "start the app": started headless through MauiProgram.CreateMauiApp, the window shows the login page in the
/// device's language.
/// </summary>
public class StartTests
{
    [Fact]
    public void App_starts_on_the_login_page_in_the_device_language()
    {
        Assert.Equal(["Anmeldung", "E-Mail", "Passwort", "Anmelden"], LoginPageTexts("de-DE"));
        Assert.Equal(["Login", "E-mail", "Password", "Log in"], LoginPageTexts("en-US"));
    }

    /// <summary>
    /// Switches the UI culture, starts a host on a fresh temporary data directory, and returns the
    /// login page's texts in order. The culture and directory are restored or removed in finally,
    /// even when the assertion fails.
    /// </summary>
    static string[] LoginPageTexts(string culture)
    {
        var before = CultureInfo.CurrentUICulture;
        var dataDir = Path.Combine(Path.GetTempPath(), "aldaria-start-" + Guid.NewGuid().ToString("N"));
        CultureInfo.CurrentUICulture = new CultureInfo(culture);
        try
        {
            var host = HeadlessHost.Start(MauiProgram.CreateMauiApp, dataDir);
            return HeadlessHost.Texts(Assert.IsType<LoginPage>(host.CurrentPage)).ToArray();
        }
        finally
        {
            CultureInfo.CurrentUICulture = before;
            Directory.Delete(dataDir, true);
        }
    }
}
