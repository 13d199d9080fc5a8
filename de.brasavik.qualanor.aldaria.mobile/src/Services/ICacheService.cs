namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// Contract for the stored sign-in token; callers must treat a null result as no session.
/// </summary>
public interface ICacheService
{
    /// <summary>
    /// Get User token from secure storage
    /// </summary>
    /// <returns>Token or null</returns>
    Task<string?> GetTokenAsync();

    /// <summary>
    /// Store token in secure storage
    /// </summary>
    /// <param name="token">User Token</param>
    Task SetTokenAsync(string? token);

    /// <summary>
    /// Remove Token from secure storage
    /// </summary>
    Task DeleteTokenAsync();
}
