namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// Handler of the "WithAuth" client: sends the stored user's token as X-ZUMO-AUTH unless the request brings its own.
/// </summary>
public class AuthenticationHandler : DelegatingHandler
{
    private readonly ISecureStorageProvider secureStorageProvider;

    public AuthenticationHandler(ISecureStorageProvider secureStorageProvider)
    {
        this.secureStorageProvider = secureStorageProvider;
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var user = await secureStorageProvider.RetrieveTokenFromSecureStorageAsync();
        if (user != null && !request.Headers.Contains("X-ZUMO-AUTH"))
            request.Headers.Add("X-ZUMO-AUTH", user.AuthenticationToken);
        return await base.SendAsync(request, cancellationToken);
    }
}
