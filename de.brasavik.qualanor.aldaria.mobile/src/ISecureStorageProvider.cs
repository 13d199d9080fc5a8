/*
 * Declares async storage of a user record and a string key pair, with each key read back
 * separately and possibly null, plus a synchronous call that clears everything stored.
 */
namespace de.brasavik.qualanor.aldaria.mobile;

public interface ISecureStorageProvider
{
    Task<Services.MobileAppUser?> RetrieveTokenFromSecureStorageAsync();
    Task StoreTokenInSecureStorageAsync(Services.MobileAppUser user);
    Task<string?> RetrievePrivateKeyFromSecureStorageAsync();
    Task<string?> RetrievePublicKeyFromSecureStorageAsync();
    Task StoreKeysInSecureStorageAsync(string privateKey, string publicKey);
    void RemoveAllFromSecureStorage();
}
