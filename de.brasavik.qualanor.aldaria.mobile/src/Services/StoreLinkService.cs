namespace de.brasavik.qualanor.aldaria.mobile.Services;

/// <summary>
/// The app's page in the platform's store.
/// </summary>
public class StoreLinkService : IStoreLinkService
{
    public Uri? GetStoreUri() => DeviceInfo.Platform == DevicePlatform.iOS
        ? new Uri($"https://apps.apple.com/app/id{Values.IosAppId}")
        : new Uri($"https://play.google.com/store/apps/details?id={AppInfo.PackageName}");
}
