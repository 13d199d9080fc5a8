using System.Threading.Tasks;

namespace de.brasavik.common.mobile.service
{
    /// <summary>
    /// Stores the signed-in user's token and a key pair; RemoveAllFromSecureStorage clears all of
    /// it, which GetTokenAsync does on any exception.
    /// </summary>
    public interface ISecureStorageProvider
    {
        Task<MobileAppUser?> RetrieveTokenFromSecureStorageAsync();

        Task StoreTokenInSecureStorageAsync(MobileAppUser? user);

        Task<string?> RetrievePrivateKeyFromSecureStorageAsync();

        Task<string?> RetrievePublicKeyFromSecureStorageAsync();

        Task StoreKeysInSecureStorageAsync(string privateKey, string publicKey);

        void RemoveAllFromSecureStorage();
    }
}
