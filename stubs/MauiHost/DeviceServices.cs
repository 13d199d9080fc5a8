// Stand-in for the phone's platform implementations of the Essentials services the app calls: installed through
// the facades' non-public SetDefault/SetCurrent; Permissions, Page alerts and the network (offline) have no hook and are patched (Harmony).
using System.Reflection;
using HarmonyLib;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace MauiHost;

static class DeviceServices
{
    static bool _patched;

    public static void Install(HeadlessHost host, string dataDir)
    {
        var d = host.Device;
        Hook(typeof(Preferences), "SetDefault", new PreferencesService(d));
        Hook(typeof(SecureStorage), "SetDefault", new SecureStorageService(d));
        Hook(typeof(Connectivity), "SetCurrent", new ConnectivityService(d));
        Hook(typeof(Geolocation), "SetDefault", new GeolocationService(d));
        Hook(typeof(Geocoding), "SetCurrent", new GeocodingService(d));
        Hook(typeof(FileSystem), "SetCurrent", new FileSystemService(dataDir));
        Hook(typeof(AppInfo), "SetCurrent", new AppInfoService(d));
        Hook(typeof(DeviceInfo), "SetCurrent", new DeviceInfoService());
        Hook(typeof(DeviceDisplay), "SetCurrent", new DeviceDisplayService(d));
        Hook(typeof(Browser), "SetDefault", new BrowserService(host));
        DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, FontNamedSizeService>();
        if (_patched) return;
        _patched = true;
        var harmony = new Harmony("MauiHost");
        var permission = typeof(Permissions.BasePlatformPermission);
        harmony.Patch(AccessTools.Method(permission, nameof(Permissions.BasePermission.CheckStatusAsync)), new HarmonyMethod(typeof(DeviceServices), nameof(CheckStatus)));
        harmony.Patch(AccessTools.Method(permission, nameof(Permissions.BasePermission.RequestAsync)), new HarmonyMethod(typeof(DeviceServices), nameof(Request)));
        harmony.Patch(AccessTools.Method(permission, nameof(Permissions.BasePermission.ShouldShowRationale)), new HarmonyMethod(typeof(DeviceServices), nameof(ShouldShowRationale)));
        harmony.Patch(AccessTools.Method(typeof(Page), nameof(Page.DisplayAlertAsync), [typeof(string), typeof(string), typeof(string), typeof(string), typeof(FlowDirection)]),
            new HarmonyMethod(typeof(DeviceServices), nameof(DisplayAlert)));
        harmony.Patch(AccessTools.Method(typeof(SocketsHttpHandler), "SendAsync", [typeof(HttpRequestMessage), typeof(CancellationToken)]), new HarmonyMethod(typeof(DeviceServices), nameof(Send)));
    }

    static void Hook(Type facade, string method, object service)
        => facade.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [service]);

    static HeadlessHost Host => HeadlessHost.Current!;

    /// <summary>
    /// In this stub no operating system is asked: the status comes from HeadlessDevice.Permissions
    /// by the permission's class name, and is Denied when that name is not listed.
    /// </summary>
    static bool CheckStatus(object __instance, ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(Host.Device.Permissions.GetValueOrDefault(__instance.GetType().Name, PermissionStatus.Denied));
        return false;
    }

    /// <summary>
    /// RequestAsync shows no prompt here: it logs the request, then stores and returns the
    /// configured answer, which is Granted by default.
    /// </summary>
    static bool Request(object __instance, ref Task<PermissionStatus> __result)
    {
        var d = Host.Device;
        var name = __instance.GetType().Name;
        d.PermissionRequests.Add(name);
        __result = Task.FromResult(d.Permissions[name] = d.PermissionAnswers.GetValueOrDefault(name, PermissionStatus.Granted));
        return false;
    }

    /// <summary>Offline, a request fails as on a phone without network.</summary>
    static bool Send(ref Task<HttpResponseMessage> __result)
    {
        // While the device is offline, every request through SocketsHttpHandler fails at once with
        // HttpRequestException; otherwise the real send runs.
        if (HeadlessHost.Current?.Device.Online != false) return true;
        __result = Task.FromException<HttpResponseMessage>(new HttpRequestException("HeadlessDevice.Online = false"));
        return false;
    }

    static bool ShouldShowRationale(ref bool __result) => __result = false;

    /// <summary>
    /// No dialog appears: the alert is recorded and the answer comes from the AlertAnswers queue,
    /// and a one-button alert or an empty queue answers false.
    /// </summary>
    static bool DisplayAlert(string title, string message, string? accept, string? cancel, ref Task<bool> __result)
    {
        Host.Alerts.Add(new Alert(title, message, accept, cancel));
        __result = Task.FromResult(accept != null && Host.Device.AlertAnswers.TryDequeue(out var answer) && answer);
        return false;
    }
}

sealed class PreferencesService(HeadlessDevice d) : IPreferences
{
    static string Key(string key, string? sharedName) => sharedName == null ? key : sharedName + "/" + key;
    public bool ContainsKey(string key, string? sharedName = null) => d.Preferences.ContainsKey(Key(key, sharedName));
    public void Remove(string key, string? sharedName = null) => d.Preferences.Remove(Key(key, sharedName));
    /// <summary>
    /// Ignores sharedName and empties every preference, while MAUI clears only the named container.
    /// </summary>
    public void Clear(string? sharedName = null) => d.Preferences.Clear();
    public void Set<T>(string key, T value, string? sharedName = null) => d.Preferences[Key(key, sharedName)] = value;
    public T Get<T>(string key, T defaultValue, string? sharedName = null) => d.Preferences.TryGetValue(Key(key, sharedName), out var v) && v is T t ? t : defaultValue;
}

sealed class SecureStorageService(HeadlessDevice d) : ISecureStorage
{
    public Task<string?> GetAsync(string key) => Task.FromResult(d.SecureStorage.GetValueOrDefault(key));
    /// <summary>
    /// Values sit unencrypted in the device's dictionary, not in the platform's secure storage.
    /// </summary>
    public Task SetAsync(string key, string value) { d.SecureStorage[key] = value; return Task.CompletedTask; }
    public bool Remove(string key) => d.SecureStorage.Remove(key);
    public void RemoveAll() => d.SecureStorage.Clear();
}

sealed class ConnectivityService(HeadlessDevice d) : IConnectivity
{
    public NetworkAccess NetworkAccess => d.NetworkAccess;
    public IEnumerable<ConnectionProfile> ConnectionProfiles => d.Online ? [ConnectionProfile.WiFi] : [];
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add => d.ConnectivityChanged += value; remove => d.ConnectivityChanged -= value; }
}

sealed class GeolocationService(HeadlessDevice d) : IGeolocation
{
    public Task<Location?> GetLastKnownLocationAsync() => Task.FromResult(d.Location);
    /// <summary>
    /// Ignores the request and the token and returns the device's fixed Location, or null when it
    /// has none.
    /// </summary>
    public Task<Location?> GetLocationAsync(GeolocationRequest request, CancellationToken cancelToken) => Task.FromResult(d.Location);
    public bool IsListeningForeground => false;
    public bool IsEnabled => true;
    public event EventHandler<GeolocationLocationChangedEventArgs>? LocationChanged { add { } remove { } }
    public event EventHandler<GeolocationListeningFailedEventArgs>? ListeningFailed { add { } remove { } }
    public Task<bool> StartListeningForegroundAsync(GeolocationListeningRequest request) => Task.FromResult(false);
    public void StopListeningForeground() { }
}

sealed class GeocodingService(HeadlessDevice d) : IGeocoding
{
    /// <summary>
    /// Gives the same placemarks for any coordinates, and GetLocationsAsync ignores the address.
    /// </summary>
    public Task<IEnumerable<Placemark>> GetPlacemarksAsync(double latitude, double longitude) => Task.FromResult<IEnumerable<Placemark>>(d.Placemarks.ToList());
    public Task<IEnumerable<Location>> GetLocationsAsync(string address) => Task.FromResult<IEnumerable<Location>>(d.Location == null ? [] : [d.Location]);
}

sealed class FileSystemService(string dataDir) : IFileSystem
{
    public string AppDataDirectory => dataDir;
    public string CacheDirectory => Directory.CreateDirectory(Path.Combine(dataDir, "cache")).FullName;
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(File.OpenRead(Path.Combine(AppContext.BaseDirectory, filename)));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(File.Exists(Path.Combine(AppContext.BaseDirectory, filename)));
}

sealed class AppInfoService(HeadlessDevice d) : IAppInfo
{
    public string PackageName => Name;
    public string Name => Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
    public string VersionString => d.AppVersion.ToString();
    public Version Version => d.AppVersion;
    public string BuildString => d.AppVersion.Build.ToString();
    public void ShowSettingsUI() => d.SettingsShown++;
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

sealed class DeviceInfoService : IDeviceInfo
{
    public string Model => "headless";
    public string Manufacturer => "MauiHost";
    public string Name => "headless";
    public string VersionString => "14.0";
    public Version Version => new(14, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

sealed class DeviceDisplayService(HeadlessDevice d) : IDeviceDisplay
{
    public bool KeepScreenOn { get => d.KeepScreenOn; set => d.KeepScreenOn = value; }
    public DisplayInfo MainDisplayInfo => new(1080, 1920, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

sealed class BrowserService(HeadlessHost host) : IBrowser
{
    /// <summary>
    /// Opens nothing: it records the Uri and reports success.
    /// </summary>
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) { host.OpenedUris.Add(uri); return Task.FromResult(true); }
}

/// <summary>Named font sizes (FontSize="Medium") as a phone would answer them.</summary>
#pragma warning disable CS0612, CS0618
sealed class FontNamedSizeService : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        => size switch { NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Large => 22, _ => 17 };
}
