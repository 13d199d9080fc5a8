using de.brasavik.qualanor.aldaria.mobile.DataObjects;

namespace de.brasavik.qualanor.aldaria.mobile.Services;

public interface ITokenService
{
    /// <summary>
    /// Returns a token from API
    /// </summary>
    /// <returns>Awaitable token</returns>
    Task<string?> GetTokenAsync();

    /// <summary>
    /// Separate from GetTokenAsync so callers can ask for a renewed token after a rejection.
    /// </summary>
    Task<string?> GetRefreshedTokenAsync();

    /// <summary>
    /// LogIn to API with username and password
    /// </summary>
    Task<bool> LoginAsync(User user);

    /// <summary>
    /// Async and sync variants both return null when no user is signed in.
    /// </summary>
    Task<MobileAppUser?> GetCurrentUserOrNullAsync();
    /// <summary>
    /// Synchronous variant for callers that cannot await, such as property getters.
    /// </summary>
    MobileAppUser? GetCurrentUserOrNull();

    /// <summary>
    /// Logout from Backend and sets token to null
    /// </summary>
    Task LogoutAsync();

    /// <summary>
    /// Checks if backend has correct claims, refreshes if not
    /// </summary>
    /// <returns>Succeeded?</returns>
    Task<bool> TryRefreshClaims();
}
