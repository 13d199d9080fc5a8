using System.Text;
using CommunityToolkit.Datasync.Client.Offline;
using de.brasavik.qualanor.aldaria.mobile.DataObjects;
using de.brasavik.qualanor.aldaria.mobile.Models;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using qualanor.aldariaMaui.Services;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// Logs in at the service (.auth/login/custom, then .auth/me for the identity with its rights) and keeps the
/// user in secure storage. Failed logins throw with a message the login page maps to its texts.
/// </summary>
public class TokenService : ITokenService
{
    private readonly IHttpClientFactory httpClientFactory;
    private readonly ISecureStorageProvider secureStorageProvider;
    private readonly IServiceScopeFactory serviceScopeFactory;
    private readonly GlobalData globalData;

    public TokenService(IHttpClientFactory httpClientFactory, ISecureStorageProvider secureStorageProvider, IServiceScopeFactory serviceScopeFactory, GlobalData globalData)
    {
        this.httpClientFactory = httpClientFactory;
        this.secureStorageProvider = secureStorageProvider;
        this.serviceScopeFactory = serviceScopeFactory;
        this.globalData = globalData;
    }

    public async Task<string?> GetTokenAsync()
        => (await GetCurrentUserOrNullAsync())?.AuthenticationToken;

    public async Task<string?> GetRefreshedTokenAsync()
    {
        try
        {
            return (await RequestIdentityAsync(HttpMethod.Get, ".auth/refresh")).AuthenticationToken;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// No connection surfaces as HttpRequestException; a refusal carries the service's reason
    /// ("Anmeldung nicht möglich" for too many customer numbers); a server fault reads "Unerwartet".
    /// </summary>
    public async Task<bool> LoginAsync(User user)
    {
        var body = JsonConvert.SerializeObject(new { eMail = user.EMail, passwort = user.Passwort, key = user.Key });
        using var response = await httpClientFactory.CreateClient("WithAuth")
            .PostAsync(".auth/login/custom", new StringContent(body, Encoding.UTF8, "application/json"));
        if ((int)response.StatusCode >= 500)
            throw new Exception("Unerwartet");
        if (!response.IsSuccessStatusCode)
            throw new Exception($"{response.ReasonPhrase} {await response.Content.ReadAsStringAsync()}");

        var result = JsonConvert.DeserializeObject<LoginResult>(await response.Content.ReadAsStringAsync());
        await RequestIdentityAsync(HttpMethod.Post, ".auth/me", result!.AuthenticationToken);
        return true;
    }

    public Task<MobileAppUser?> GetCurrentUserOrNullAsync()
        => secureStorageProvider.RetrieveTokenFromSecureStorageAsync();

    public MobileAppUser? GetCurrentUserOrNull()
        => GetCurrentUserOrNullAsync().GetAwaiter().GetResult();

    /// <summary>
    /// The signed LogoutMessage carries the device's public key; it waits in the offline store when it cannot be
    /// sent now. Then the stored user and keys, the user's store and the user's state in GlobalData are forgotten;
    /// the next login creates and fills the store for the user who logs in.
    /// </summary>
    public async Task LogoutAsync()
    {
        var user = await GetCurrentUserOrNullAsync();
        if (user != null)
        {
            using var scope = serviceScopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<AppDbContext>();
            var message = new LogoutMessage(Guid.NewGuid())
            {
                Datum = DateTimeOffset.Now,
                User_SID = user.UserId,
                PublicKey = await secureStorageProvider.RetrievePublicKeyFromSecureStorageAsync()
            };
            message.SigningKey = Convert.ToBase64String(await SigningKeyHelper.GetSignatureAsync(message));
            context.LogoutMessage.Add(message);
            await context.SaveChangesAsync();
            try
            {
                await context.LogoutMessage.PushAsync();
            }
            catch (Exception)
            {
            }
        }
        secureStorageProvider.RemoveAllFromSecureStorage();

        using (var scope = serviceScopeFactory.CreateScope())
            await scope.ServiceProvider.GetRequiredService<UserSpecificAppDbContext>().Database.EnsureDeletedAsync();
        globalData.CurrentUserClaims = null;
        globalData.CurrentUserDetails = null;
        globalData.FreimeldungVerwerfen();
        globalData.ProjekteSpulen = null;
        globalData.SaveProperties();
    }

    public async Task<bool> TryRefreshClaims()
    {
        try
        {
            await RequestIdentityAsync(HttpMethod.Post, ".auth/me");
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Asks the service for the identity (user id, new token, rights claims) and stores it as the current user.
    /// </summary>
    private async Task<MobileAppUser> RequestIdentityAsync(HttpMethod method, string path, string token = null)
    {
        using var request = new HttpRequestMessage(method, path);
        if (token != null)
            request.Headers.Add("X-ZUMO-AUTH", token);
        using var response = await httpClientFactory.CreateClient("WithAuth").SendAsync(request);
        if (!response.IsSuccessStatusCode)
            throw new Exception("Unerwartet");

        var identity = JsonConvert.DeserializeObject<List<AppServiceIdentity>>(await response.Content.ReadAsStringAsync())!.First();
        var user = new MobileAppUser(identity);
        await secureStorageProvider.StoreTokenInSecureStorageAsync(user);
        return user;
    }
}
