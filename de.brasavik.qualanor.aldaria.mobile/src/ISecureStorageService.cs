/*
 * Declares asynchronous secure-storage reads and writes for the user token and a private/public
 * key pair, plus a synchronous call that removes everything. A token is stored from a
 * MobileServiceUser but read back as a MobileAppUser.
 */
using Microsoft.WindowsAzure.MobileServices;
using System.Threading.Tasks;
using de.brasavik.common.mobile.service;

namespace de.brasavik.qualanor.aldaria.mobile
{
	public interface ISecureStorageService
    {
        Task<MobileAppUser> RetrieveTokenFromSecureStorageAsync();
        Task StoreTokenInSecureStorageAsync(MobileServiceUser user);
        Task<string> RetrievePrivateKeyFromSecureStorageAsync();
        Task<string> RetrievePublicKeyFromSecureStorageAsync();
        Task StoreKeysInSecureStorageAsync(string privateKey, string publicKey);
        void RemoveAllFromSecureStorage();
    }
}
