/*
 * Wraps a DatasyncClient to sign a user in, keep their token and identity, and keep the offline
 * tables registered in offlineTables in step with the server. Subclasses supply the client, a sync
 * store file name and a property store, and the client is built on first use. Sync paths check the
 * connection, push pending operations, then pull each registered table through reflection. Each
 * path holds a one-slot semaphore and runs inside WithSyncAndPushErrorHandling, which swallows
 * most failures. A successful run persists a timestamp and raises a completion event with the
 * table type names.
 */
using Microsoft.Datasync.Client;
using Microsoft.Datasync.Client.Offline;
using Microsoft.Datasync.Client.Offline.Queue;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http.Json;
using System.Reflection;

namespace de.brasavik.common.mobile.service
{
    public abstract class DatasyncService<TUser> : ICloudService<TUser>
    {
        /// <summary>
        /// Cached result of the .auth/me call made by GetIdentityAsync; LogoutAsync resets it to
        /// null.
        /// </summary>
        protected AppServiceIdentity? identity;

        /// <summary>
        /// Shared by every instance and used only for the custom login post, so that request goes
        /// out without any handlers the DatasyncClient's own HttpClient may carry.
        /// </summary>
        protected static readonly HttpClient HttpClientNoHandlers = new HttpClient();

        protected IConnectionChecker ConnectionChecker { get; set; }

        /// <summary>
        /// Must be assigned before GetTokenAsync or LogoutAsync run, since both call into it.
        /// </summary>
        protected ISecureStorageProvider SecureStorageProvider { get; set; }

        /// <summary>
        /// Null means not yet loaded; the SyncTimestamp and PushTimestamp getters retry
        /// LoadProperty for as long as these stay null.
        /// </summary>
        private DateTimeOffset? _syncTimestamp;

        private DateTimeOffset? _pushTimestamp;

        /// <summary>
        /// Minimum age of the last sync before SyncOfflineCacheAsync runs again without force; at
        /// the default of zero it only skips when the stored timestamp lies in the future.
        /// </summary>
        protected TimeSpan syncAcceptanceThreshold = new TimeSpan(0);
        protected SemaphoreSlim initializeCounter = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Each admits one caller at a time; sync and push use separate semaphores, so a push can
        /// overlap a running sync.
        /// </summary>
        protected SemaphoreSlim syncCounter = new SemaphoreSlim(1, 1);
        protected SemaphoreSlim pushCounter = new SemaphoreSlim(1, 1);

        protected abstract string GetSyncStoreFilename();
        protected abstract void StoreProperty(string key, object value);
        protected abstract T LoadProperty<T>(string key);

        /// <summary>
        /// InizializeMobileServiceClient runs on the first read of Client.Value, not in this
        /// constructor, so the override can rely on state the subclass constructor has set.
        /// </summary>
        protected Lazy<DatasyncClient> Client { get; private set; }

        protected abstract DatasyncClient InizializeMobileServiceClient();

        /// <summary>
        /// Entity types pulled and purged through reflection; each must derive from
        /// DatasyncClientData, or MakeGenericMethod rejects it when the table is opened.
        /// </summary>
        protected readonly List<Type> offlineTables = new List<Type>();

        /// <summary>
        /// Set from secure storage or a fresh login in GetTokenAsync; it may still hold an expired
        /// token, which GetCurrentUser hides.
        /// </summary>
        protected MobileAppUser? CurrentUser { get; set; }

        /// <summary>
        /// Posted as JSON for the custom login when no stored token exists; LogoutAsync leaves it
        /// set, so the next GetTokenAsync can log in again with it.
        /// </summary>
        public TUser? UserData { get; set; }

        protected DatasyncService(IConnectionChecker connectionChecker)
        {
            ConnectionChecker = connectionChecker;
            Client = new Lazy<DatasyncClient>(InizializeMobileServiceClient);
        }

        /// <summary>
        /// Returns the stored token if there is one; otherwise logs in with UserData and stores the
        /// result. Any exception wipes secure storage and returns null.
        /// </summary>
        public virtual async Task<AuthenticationToken?> GetTokenAsync()
        {
            try
            {
                // A stored user wins: the login branch runs only when storage returns none, and
                // the stored token's expiry is not checked here.
                CurrentUser = await SecureStorageProvider.RetrieveTokenFromSecureStorageAsync();
                if (CurrentUser == null)
                {
                    if (UserData == null)
                        return null;

                    // Resolved relative to the endpoint: a base path of /api/ yields
                    // /api/.auth/login/custom, while /api without the trailing slash yields
                    // /.auth/login/custom.
                    var uri = new Uri(Client.Value.Endpoint, ".auth/login/custom");

                    HttpResponseMessage response = await HttpClientNoHandlers.PostAsJsonAsync(uri, UserData);

                    // A rejected login returns null without touching storage; only exceptions
                    // reach the wipe in the catch below.
                    if (response.IsSuccessStatusCode == false)
                    {
                        return null;
                    }
                    var content = await response.Content.ReadAsStringAsync();
                    var loggedInUser = JsonConvert.DeserializeObject<AppServiceIdentity>(content);
                    CurrentUser = new MobileAppUser(loggedInUser);

                    await SecureStorageProvider.StoreTokenInSecureStorageAsync(CurrentUser);
                }

                // ReadJwtToken only parses the token, so ExpiresOn comes from its expiry claim
                // without any signature check.
                var tokenHandler = new JwtSecurityTokenHandler();
                var jwtToken = tokenHandler.ReadJwtToken(CurrentUser.AuthenticationToken);

                return new AuthenticationToken()
                {
                    DisplayName = CurrentUser.FriendlyName,
                    ExpiresOn = jwtToken.ValidTo,
                    Token = CurrentUser.AuthenticationToken,
                    UserId = CurrentUser.UserId.ToString()
                };
            }
            catch
            {
                SecureStorageProvider.RemoveAllFromSecureStorage();
                return null;
            }
        }

        public event EventHandler<SyncContextEventArgs> SynchronizationCompleted;

        /// <summary>
        /// A null list gives event args with an empty Tables list; PushChangesCompleted is always
        /// raised that way here.
        /// </summary>
        protected void OnSynchronizationCompleted(IEnumerable<string> tables = null)
        {
            var args = tables == null
                ? new SyncContextEventArgs()
                : new SyncContextEventArgs(tables);
            SynchronizationCompleted?.Invoke(this, args);
        }

        public event EventHandler<SyncContextEventArgs> PushChangesCompleted;

        protected void OnPushChangesCompleted(IEnumerable<string> tables = null)
        {
            var args = tables == null
                ? new SyncContextEventArgs()
                : new SyncContextEventArgs(tables);
            PushChangesCompleted?.Invoke(this, args);
        }

        public virtual MobileAppUser? GetCurrentUser()
        {
            // An expired token yields null but leaves CurrentUser in place.
            if (CurrentUser != null && IsTokenExpired(CurrentUser.AuthenticationToken))
            {
                return null;
            }
            else
            {
                return CurrentUser;
            }
        }
        public virtual Task<MobileAppUser?> GetCurrentUserAsync()
        {
            MobileAppUser? user = GetCurrentUser();
            return Task.FromResult(user);
        }

        public virtual Task LogoutAsync()
        {
            // With no signed-in user this does nothing, so secure storage is not cleared in that
            // case.
            if (CurrentUser == null || CurrentUser.AuthenticationToken == null)
                return Task.CompletedTask;

            identity = null;
            CurrentUser = null;
            SecureStorageProvider.RemoveAllFromSecureStorage();

            return Task.CompletedTask;
        }

        public virtual async Task<AppServiceIdentity?> GetIdentityAsync(bool force = false)
        {
            // Fetches only when nothing is cached or force is set; a failed request keeps the
            // previous value, which may be null.
            if (this.identity == null | force)
            {
                // Joined onto the endpoint's path, e.g. / gives /.auth/me, and sent through the
                // client's own HttpClient, unlike the login post.
                var meEndpoint = Path.Combine(Client.Value.Endpoint.AbsolutePath, ".auth/me");
                var response = await this.Client.Value.HttpClient.GetAsync(meEndpoint);

                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    this.identity = JsonConvert.DeserializeObject<AppServiceIdentity>(content);

                }
            }

            return this.identity;
        }

        protected bool IsTokenExpired(string token)
        {
            // Missing tokens count as expired; a malformed one makes ReadJwtToken throw instead.
            if (string.IsNullOrEmpty(token))
                return true;

            var tokenHandler = new JwtSecurityTokenHandler();
            var jwtToken = tokenHandler.ReadJwtToken(token);

            // ValidTo is UTC, so it is compared with the UTC time.
            return jwtToken.ValidTo < DateTime.UtcNow;
        }

        public virtual Task<IRemoteTable<T>> GetTableAsync<T>() where T : DatasyncClientData
        {
            return Task.FromResult(Client.Value.GetRemoteTable<T>());
        }

        public virtual Task<ICloudTable<T>> GetOfflineTableAsync<T>()
            where T : DatasyncClientData
        {
            // Each call wraps the shared client in a new AzureCloudTable; the sync and purge paths
            // find PullAsync and PurgeTableAsync by reflection on the runtime type of whatever
            // this returns.
            return Task.FromResult<ICloudTable<T>>(new AzureCloudTable<T>(Client.Value));
        }

        public virtual async Task SyncOfflineCacheAsync(bool force = false)
        {
            // Example: with a five-minute threshold and a sync two minutes ago, the call returns
            // at once unless force is true.
            if (!force && DateTimeOffset.Now - this.SyncTimestamp < this.syncAcceptanceThreshold)
                return;

            // Waits at most 500 ms for a running sync; on timeout the call returns without syncing
            // or raising any event.
            if (await syncCounter.WaitAsync(500))
            {
                // Released in finally, also when the handler rethrows a NullReferenceException.
                try
                {
                    await WithSyncAndPushErrorHandling(async () =>
                    {
                        // WithSyncAndPushErrorHandling swallows this, so an offline call ends
                        // quietly with no timestamp update and no event.
                        if (!ConnectionChecker.IsConnected)
                            throw new Exception("Device is offline");

                        // Pending local operations are pushed before any table is pulled.
                        await Client.Value.PushTablesAsync();

                        var GetOfflineTableAsyncMeth = this.GetType().GetMethod(nameof(GetOfflineTableAsync));

                        // Tables pull concurrently; if any pull fails, the timestamp update and
                        // event below are skipped.
                        await Task.WhenAll(offlineTables.Select(async x =>
                        {
                            MethodInfo getOfflineTableOfType = GetOfflineTableAsyncMeth.MakeGenericMethod(new[] { x });
                            var getOfflineTableTask = (Task)getOfflineTableOfType.Invoke(this, null);
                            await getOfflineTableTask;

                            // The task's Result is read by reflection because its ICloudTable<T>
                            // type is not known statically; the parameterless PullAsync is then
                            // invoked and awaited.
                            var offlineTable = getOfflineTableTask.GetType().GetProperty("Result").GetValue(getOfflineTableTask);

                            await (Task)offlineTable.GetType().GetMethod("PullAsync", Array.Empty<Type>()).Invoke(offlineTable, null);
                        }).ToArray());

                        UpdateSyncTimestamp();
                        OnSynchronizationCompleted(offlineTables.Select(x => x.Name));
                    });
                }
                finally
                {
                    syncCounter.Release();
                }
            }
        }

        /// <summary>
        /// Same as SyncOfflineCacheAsync with force set, except that each table is pulled through
        /// its PullAsync overload taking one string, passed null.
        /// </summary>
        public virtual async Task ForceSyncOfflineCacheAsync()
        {
            if (await syncCounter.WaitAsync(500))
            {
                try
                {
                    await WithSyncAndPushErrorHandling(async () =>
                    {
                        if (!ConnectionChecker.IsConnected)
                            throw new Exception("Device is offline");

                        await Client.Value.PushTablesAsync();

                        var GetOfflineTableAsyncMeth = this.GetType().GetMethod(nameof(GetOfflineTableAsync));

                        await Task.WhenAll(offlineTables.Select(async x =>
                        {
                            MethodInfo getOfflineTableOfType = GetOfflineTableAsyncMeth.MakeGenericMethod(new[] { x });
                            var getOfflineTableTask = (Task)getOfflineTableOfType.Invoke(this, null);
                            await getOfflineTableTask;

                            var offlineTable = getOfflineTableTask.GetType().GetProperty("Result").GetValue(getOfflineTableTask);

                            await (Task)offlineTable.GetType().GetMethod("PullAsync", new Type[]
                            {
                                typeof(string),
                            }).Invoke(offlineTable, new object[] { null});
                        }).ToArray());

                        UpdateSyncTimestamp();
                        OnSynchronizationCompleted(offlineTables.Select(x => x.Name));
                    });
                }
                finally
                {
                    syncCounter.Release();
                }
            }
        }

        /// <summary>
        /// Pulls only T, without pushing pending operations first and without updating
        /// SyncTimestamp; it shares syncCounter, so it gives up after 500 ms while a full sync
        /// holds it.
        /// </summary>
        public virtual async Task SyncOfflineTableAsync<T>()
            where T : DatasyncClientData
        {
            if (await syncCounter.WaitAsync(500))
            {
                try
                {
                    await WithSyncAndPushErrorHandling(async () =>
                    {
                        if (!ConnectionChecker.IsConnected)
                            throw new Exception("Device is offline");

                        var offlineTable = await GetOfflineTableAsync<T>();
                        await offlineTable.PullAsync(null, null);

                        OnSynchronizationCompleted([typeof(T).Name]);
                    });
                }
                finally
                {
                    syncCounter.Release();
                }
            }
        }

        public virtual async Task PushChangesAsync()
        {
            // Waits up to five seconds for a running push; on timeout the call returns without
            // pushing.
            if (await pushCounter.WaitAsync(5000))
            {
                try
                {
                    await WithSyncAndPushErrorHandling(async () =>
                    {
                        if (!ConnectionChecker.IsConnected)
                            throw new Exception("Device is offline");

                        await Client.Value.PushTablesAsync();

                        UpdatePushTimestamp();
                        OnPushChangesCompleted();
                    });
                }
                finally
                {
                    pushCounter.Release();
                }
            }
        }

        public virtual async Task PurgeOfflineCacheAsync()
        {
            // Both timestamps are reset to the minimum value and persisted, so the next
            // SyncOfflineCacheAsync is not held back by the threshold.
            InitSyncTimestamp(DateTimeOffset.MinValue);
            InitPushTimestamp(DateTimeOffset.MinValue);

            // This runs outside WithSyncAndPushErrorHandling, so a failing purge propagates to the
            // caller.
            var GetOfflineTableAsyncMeth = this.GetType().GetMethod(nameof(GetOfflineTableAsync));

            await Task.WhenAll(offlineTables.Select(async x =>
            {
                MethodInfo getOfflineTableOfType = GetOfflineTableAsyncMeth.MakeGenericMethod(new[] { x });
                var getOfflineTableTask = (Task)getOfflineTableOfType.Invoke(this, null);
                await getOfflineTableTask;

                var offlineTable = getOfflineTableTask.GetType().GetProperty("Result").GetValue(getOfflineTableTask);

                await (Task)offlineTable.GetType().GetMethod("PurgeTableAsync", Array.Empty<Type>()).Invoke(offlineTable, null);
            }).ToArray());
        }

        /// <summary>
        /// Reading this builds the client if it has not been built yet.
        /// </summary>
        public bool HasPendingPushes => Client.Value.PendingOperations > 0;

        /// <summary>
        /// A count of zero means a caller currently holds the semaphore.
        /// </summary>
        public bool IsSyncActive => syncCounter.CurrentCount < 1;
        public bool IsPushActive => pushCounter.CurrentCount < 1;

        public DateTimeOffset SyncTimestamp
        {
            get
            {
                // LoadProperty failures are ignored and retried on the next read; with nothing
                // loaded, the default DateTimeOffset, equal to DateTimeOffset.MinValue, is
                // returned but not cached.
                if (!this._syncTimestamp.HasValue)
                {
                    try
                    {
                        this._syncTimestamp = this.LoadProperty<DateTimeOffset?>(nameof(SyncTimestamp));
                    }
                    catch
                    {
                    }
                }

                return this._syncTimestamp ?? new DateTimeOffset();
            }
        }

        public DateTimeOffset PushTimestamp
        {
            get
            {
                if (!this._pushTimestamp.HasValue)
                {
                    try
                    {
                        this._pushTimestamp = this.LoadProperty<DateTimeOffset?>(nameof(PushTimestamp));
                    }
                    catch
                    {
                    }
                }

                return this._pushTimestamp ?? new DateTimeOffset();
            }
        }

        private void UpdateSyncTimestamp()
        {
            this._syncTimestamp = DateTimeOffset.Now;
            // The field is set first, so the getter returns the new value instead of loading the
            // stored one.
            this.StoreProperty(nameof(SyncTimestamp), this.SyncTimestamp);
        }

        private void UpdatePushTimestamp()
        {
            this._pushTimestamp = DateTimeOffset.Now;
            this.StoreProperty(nameof(PushTimestamp), this.PushTimestamp);
        }

        private void InitSyncTimestamp(DateTimeOffset syncTimestamp)
        {
            this._syncTimestamp = syncTimestamp;
            this.StoreProperty(nameof(SyncTimestamp), this.SyncTimestamp);
        }

        private void InitPushTimestamp(DateTimeOffset pushTimestamp)
        {
            this._pushTimestamp = pushTimestamp;
            this.StoreProperty(nameof(PushTimestamp), this.PushTimestamp);
        }

        /// <summary>
        /// Every exception except NullReferenceException ends here, so callers see a failure only
        /// as a missing completion event and an unchanged timestamp.
        /// </summary>
        protected virtual async Task WithSyncAndPushErrorHandling(Func<Task> actionWithErrors)
        {
            try
            {
                await actionWithErrors.Invoke();
            }
            catch (DatasyncInvalidOperationException exception)
            {
                // Whether or not the content contains the duplicate-key marker, the exception is
                // not rethrown.
                var content = await exception.Response.Content.ReadAsStringAsync();
                var duplicatekeyError = @"provider: Session Provider, error: 19";

                if (content.Contains(duplicatekeyError))
                {
                    return;
                }
            }
            catch (PushFailedException exception)
            {
                var errorTables = new List<string>();
                // Errors whose raw result carries the duplicate-key marker are left alone; every
                // other failed item is cancelled and discarded, and its table name is collected
                // once.
                foreach (TableOperationError error in exception.PushResult.Errors)
                {
                    var duplicatekeyError = @"provider: Session Provider, error: 19";
                    if (error.RawResult.Contains(duplicatekeyError))
                    {
                        continue;
                    }

                    await error.CancelAndDiscardItemAsync();
                    if (!errorTables.Contains(error.TableName))
                        errorTables.Add(error.TableName);
                }

                // Each affected table is then purged with query id incsync_ plus its name, e.g.
                // incsync_Order for a table named Order.
                await Task.WhenAll(errorTables.Select(s => Client.Value.GetOfflineTable(s).PurgeItemsAsync("incsync_" + s, new PurgeOptions())));
            }
            catch (NullReferenceException)
            {
                // Rethrown, unlike every other exception type caught here.
                throw;
            }
            catch (Exception)
            {
            }
        }
    }
}
