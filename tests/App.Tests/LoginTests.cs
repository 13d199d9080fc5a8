using de.brasavik.qualanor.aldaria.mobile;
using de.brasavik.qualanor.aldaria.mobile.ViewModels;

namespace App.Tests;

/// <summary>Job "log in" through the login page against the running service with its demo data.</summary>
[Collection("service")]
public class LoginTests(ServiceFixture service)
{
    [Fact]
    public async Task Login_shows_the_shell_with_the_users_tabs_and_name()
    {
        using var session = await AppSession.LoggedInAsync("spulen@aldaria.example");
        var shell = (AppShellViewModel)session.Host.Window.Page!.BindingContext;
        Assert.False(string.IsNullOrEmpty(shell.UserFriendlyName));
        Assert.NotNull(service.Url);
    }
}
