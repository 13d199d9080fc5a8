/*
 * Drives the app headlessly through an AppSession against the shared service fixture, and checks
 * each job both in the app and in the service database. A successful login is judged by the
 * shell's view model, flyout header, visible tab routes, the offline tables and the device's
 * stored key. Failed logins must leave secure storage empty and the count of server-side public
 * keys unchanged. Logout is taken once from the account page and once from the flyout footer, and
 * both paths are checked by the same local function.
 */
using de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.Models;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;
using de.brasavik.qualanor.aldaria.mobile.Views;
using MauiHost;
using Microsoft.Extensions.DependencyInjection;
using qualanor.aldariaMaui.Services;

namespace App.Tests;

/// <summary>Jobs "log in" and "log out" through the login page and the menu against the running service with its demo data.</summary>
[Collection("service")]
public class LoginTests(ServiceFixture service)
{
    [Fact]
    public async Task Login_shows_the_shell_with_the_users_tabs_and_name()
    {
        using var session = await AppSession.LoggedInAsync("spulen@aldaria.example");
        // After a login the window's root page must be the AppShell; the cast throws, and the test
        // fails here, if another page is still the root.
        var shell = (AppShell)session.Host.Window.Page!;
        Assert.Equal("Demo Spulen", ((AppShellViewModel)shell.BindingContext).UserFriendlyName);
        Assert.Contains("Demo Spulen", HeadlessHost.Texts((Element)shell.FlyoutHeader));
        // Only visible items of the first shell section count, so tabs the shell hides for this
        // user are left out of the compared routes.
        var tabs = shell.Items[0].Items.Where(x => x.IsVisible).Select(x => x.Route).ToArray();
        Assert.Equal(["UebersichtPage", "SpuleManuellPage", "StandortPage"], tabs);
        Assert.IsType<UebersichtPage>(session.Host.CurrentPage);

        // The first login filled the offline tables and fetched the postcode file.
        using var scope = session.Host.Services.CreateScope();
        Assert.NotEmpty(scope.ServiceProvider.GetRequiredService<AppDbContext>().Artikel.ToList());
        Assert.NotEmpty(scope.ServiceProvider.GetRequiredService<AppDbContext>().LandKonfiguration.ToList());
        Assert.NotEmpty(scope.ServiceProvider.GetRequiredService<PostleitzahlDbContext>().Postleitzahl.ToList());
        // Assert.Single requires exactly one customer configuration in the user-specific store, so
        // a second login filling it twice would fail here.
        Assert.Equal("100001", Assert.Single(scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>().KundeKonfiguration.ToList()).Kundennummer);

        // The device's signing key has 2048 bits; a stored user read back and stored again keeps its rights.
        using var rsa = new System.Security.Cryptography.RSACryptoServiceProvider();
        // The stored public key is a Base64 CSP blob; ImportCspBlob throws if the value under
        // "publicKey" is anything else.
        rsa.ImportCspBlob(Convert.FromBase64String(session.Host.Device.SecureStorage["publicKey"]));
        Assert.Equal(2048, rsa.KeySize);
        var storage = new SecureStorageProvider();
        var user = await storage.RetrieveTokenFromSecureStorageAsync();
        // Storage is wiped before storing again, so the second read can only see what
        // StoreTokenInSecureStorageAsync wrote from the retrieved user; claims are compared by
        // value and in order.
        storage.RemoveAllFromSecureStorage();
        await storage.StoreTokenInSecureStorageAsync(user);
        Assert.Equal(user.UserClaims.Select(x => x.Value), (await storage.RetrieveTokenFromSecureStorageAsync()).UserClaims.Select(x => x.Value));
    }

    [Fact]
    public async Task Login_with_empty_or_wrong_password_shows_its_error()
    {
        // A plain AppSession, unlike LoggedInAsync, starts on the login page with nothing stored.
        using var session = new AppSession();
        var login = (LoginPageViewModel)session.Host.CurrentPage!.BindingContext;
        // The key count is taken before both attempts and compared at the end, so neither failed
        // login may register a key at the service.
        var keys = service.Query("mobile", "SELECT COUNT(*) FROM aldaRia_UserPublicKey")[0];

        // An empty password must give the same message as a wrong one.
        await session.LoginAsync(login, "spulen@aldaria.example", "");
        Assert.Equal("E-Mail-Adresse oder Passwort ungültig.", login.ErrorMessage);
        // The message must also be rendered on the page, not only set on the view model.
        Assert.Contains(login.ErrorMessage, HeadlessHost.Texts(session.Host.CurrentPage!));
        Assert.Empty(session.Host.Device.SecureStorage);

        await session.LoginAsync(login, "spulen@aldaria.example", "falsch");
        Assert.Equal("E-Mail-Adresse oder Passwort ungültig.", login.ErrorMessage);
        Assert.IsType<LoginPage>(session.Host.CurrentPage);
        Assert.Equal(keys, service.Query("mobile", "SELECT COUNT(*) FROM aldaRia_UserPublicKey")[0]);
    }

    [Fact]
    public async Task Logout_from_the_account_page_and_from_the_menu_footer_signs_off_at_the_service()
    {
        using var session = await AppSession.LoggedInAsync("projektadmin@aldaria.example");
        const string sid = "00000000-0000-4000-8000-000000000003";
        var globalData = session.Host.Services.GetRequiredService<GlobalData>();
        // A value is set so the logout can be seen to clear it; left null, the check in
        // AssertLoggedOut would hold without any logout.
        globalData.ProjekteSpulen = ["100000012"];

        var konto = (RenviZoPageViewModel)(await MenuTests.OpenAsync(session, "renviZo")).BindingContext;
        Assert.Equal("Demo Projektadministration", konto.Name);
        await konto.LogoutCommand.ExecuteAsync(null);
        AssertLoggedOut(1);

        var login = (LoginPageViewModel)session.Host.CurrentPage!.BindingContext;
        // Logging in again is needed to reach the second logout path, because the first logout
        // removed the user's store.
        await session.LoginAsync(login, "projektadmin@aldaria.example", ServiceFixture.Password);
        using (var scope = session.Host.Services.CreateScope()) // the login made the user's store anew and filled it
            Assert.Equal("100001", Assert.Single(scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>().KundeKonfiguration.ToList()).Kundennummer);
        var footer = (TapGestureRecognizer)((View)((AppShell)session.Host.Window.Page!).FlyoutFooter!).GestureRecognizers[0];
        // The footer's first gesture recognizer is run with its own parameter, as a tap would; the
        // cast lets the test await the command.
        await ((CommunityToolkit.Mvvm.Input.IAsyncRelayCommand)footer.Command!).ExecuteAsync(footer.CommandParameter);
        AssertLoggedOut(2);

        void AssertLoggedOut(int messages)
        {
            Assert.IsType<LoginPage>(session.Host.CurrentPage);
            // The message count is cumulative over the test, so the first logout expects 1 and the
            // second 2.
            Assert.Equal((long)messages, service.Query("mobile", "SELECT COUNT(*) FROM aldaRia_LogoutMessage WHERE User_SID = @p0", sid)[0]);
            // Only the newest key row of this SID, ordered by DateCreated, must carry a logout
            // date.
            Assert.NotNull(service.Query("mobile", "SELECT LogoutDatum FROM aldaRia_UserPublicKey WHERE User_SID = @p0 ORDER BY DateCreated DESC LIMIT 1", sid)[0]);
            Assert.Empty(session.Host.Device.SecureStorage);
            // The user's store and state go with the logout.
            Assert.False(File.Exists(Path.Combine(session.DataDirectory, "usersyncstore2.db")));
            Assert.True(globalData.ProjekteSpulen == null && globalData.CurrentUserDetails == null && globalData.CurrentUserClaims == null);
        }
    }
}
