/*
 * Stores a signed-in user (ID, token and claims) and a key pair in the platform's SecureStorage
 * under fixed string keys, and restores them. Each claim is written as "userclaim." plus its type.
 * Restoring reads back only the sub claim, consecutive AR claims and friendly_name. Read failures
 * return null, write failures end quietly, and RemoveAllFromSecureStorage clears every entry.
 */
using de.brasavik.qualanor.aldaria.mobile.Services;

namespace de.brasavik.qualanor.aldaria.mobile
{
    public class SecureStorageProvider : ISecureStorageProvider
    {
        public async Task<MobileAppUser> RetrieveTokenFromSecureStorageAsync()
        {
            try
            {
                // Only the token decides whether a user is restored; without it the method returns
                // null even if claim entries exist.
                string? authToken = await SecureStorage.Default.GetAsync("token");
                if (authToken != null)
                {
                    // retrieve claims
                    string? sub = await SecureStorage.Default.GetAsync("userclaim.sub");
                    // The sub claim is always added, even when its stored value is null.
                    var claims = new List<UserClaim>() { new UserClaim() { Type = "sub", Value= sub } };

                    string? claimAR = null;
                    int i = 0;
                    do
                    {
                        // AR claims are read from consecutive indices AR-0, AR-1, … and reading
                        // stops at the first missing index. For example, with AR-0 and AR-1
                        // present and AR-2 absent, two AR claims are returned. They keep their
                        // types "AR-0", "AR-1", …, so a restored user is stored under the same keys.
                        claimAR = await SecureStorage.Default.GetAsync($"userclaim.AR-{i}");
                        if (claimAR != null)
                        {
                            claims.Add(new UserClaim() { Type = $"AR-{i}", Value = claimAR });
                        }
                        i++;
                    } while (claimAR != null);
                    string? friendlyName = await SecureStorage.Default.GetAsync("userclaim.friendly_name");
                    if (friendlyName != null)
                    {
                        claims.Add(new UserClaim() { Type = "friendly_name", Value = friendlyName });
                    }
                    // The user ID is read last and parsed with Guid.Parse, so a missing or
                    // malformed ID throws and the catch below returns null.
                    return new MobileAppUser(Guid.Parse(await SecureStorage.Default.GetAsync("userID")), authToken, claims);
                }
                return null;
            }
            catch (Exception ex)
            {
                // Any storage or parse exception gives the same null result as a missing token.
                return null;
            }
        }

        public async Task StoreTokenInSecureStorageAsync(MobileAppUser user)
        {
            try
            {
                // A null user writes nothing.
                if (user!=null)
                {
                    await SecureStorage.Default.SetAsync("userID", user.UserId.ToString());
                    await SecureStorage.Default.SetAsync("token", user.AuthenticationToken);
                    foreach (var claim in user.UserClaims)
                    {
                        // The key comes from the claim type, so type "AR-0" is stored as
                        // "userclaim.AR-0", the key the restore loop reads.
                        await SecureStorage.Default.SetAsync("userclaim." + claim.Type, claim.Value);
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        public async Task<string> RetrievePrivateKeyFromSecureStorageAsync()
        {
            try
            {
                // Returns null both when no entry exists and when the read throws.
                return await SecureStorage.Default.GetAsync("privateKey");
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public async Task<string> RetrievePublicKeyFromSecureStorageAsync()
        {
            try
            {
                return await SecureStorage.Default.GetAsync("publicKey");
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public async Task StoreKeysInSecureStorageAsync(string privateKey, string publicKey)
        {
            try
            {
                // The private key is written first; if that write throws, the public key is not
                // written.
                await SecureStorage.Default.SetAsync("privateKey", privateKey);
                await SecureStorage.Default.SetAsync("publicKey", publicKey);
            }
            catch (Exception ex)
            {
            }
        }
        public void RemoveAllFromSecureStorage()
        {
            // Unlike the other methods, this one has no try/catch, so exceptions reach the caller.
            SecureStorage.Default.RemoveAll();
        }

    }
}
