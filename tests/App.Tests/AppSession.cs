using de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using MauiHost;

namespace App.Tests;

/// <summary>
/// The app started headless through MauiProgram on a fresh phone (its own data folder), against the service of the
/// ServiceFixture, optionally logged in as a demo user through the login page.
/// </summary>
public sealed class AppSession : IDisposable
{
    public HeadlessHost Host { get; }
    public string DataDirectory { get; } = Path.Combine(Path.GetTempPath(), "aldaria-app-" + Guid.NewGuid().ToString("N"));

    public AppSession(HeadlessDevice? device = null)
    {
        Host = HeadlessHost.Start(MauiProgram.CreateMauiApp, DataDirectory, device);
    }

    /// <summary>Starts the app and logs in with the given demo e-mail; returns once the shell shows.</summary>
    public static async Task<AppSession> LoggedInAsync(string eMail, HeadlessDevice? device = null)
    {
        var session = new AppSession(device);
        var login = (LoginPageViewModel)session.Host.CurrentPage!.BindingContext;
        await session.LoginAsync(login, eMail, ServiceFixture.Password);
        Assert.True(session.Host.Window.Page is AppShell, "login failed: " + login.ErrorMessage);
        return session;
    }

    public async Task LoginAsync(LoginPageViewModel login, string eMail, string passwort)
    {
        login.EMail = eMail;
        login.Passwort = passwort;
        await login.LoginCommand.ExecuteAsync(null);
        Host.Realize();
    }

    public void Dispose()
    {
        try { Directory.Delete(DataDirectory, true); } catch { }
    }
}
