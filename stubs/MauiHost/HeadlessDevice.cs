// Stand-in for the phone's device services (Preferences, SecureStorage, Connectivity, Geolocation, Geocoding,
// FileSystem, AppInfo, DeviceInfo, DeviceDisplay, Browser, Permissions, alerts): answers a test can set and records
// of what the app asked for.
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Networking;

namespace MauiHost;

public sealed class HeadlessDevice
{
    bool _online = true;

    /// <summary>Connectivity: Internet when true, none when false (HTTP requests then fail); a change raises ConnectivityChanged.</summary>
    public bool Online
    {
        get => _online;
        set
        {
            if (_online == value) return;
            _online = value;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(NetworkAccess, [ConnectionProfile.WiFi]));
        }
    }

    internal NetworkAccess NetworkAccess => Online ? NetworkAccess.Internet : NetworkAccess.None;
    internal EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged;

    /// <summary>The position Geolocation answers; null: no fix.</summary>
    public Location? Location { get; set; }
    /// <summary>What reverse geocoding answers for any position.</summary>
    public List<Placemark> Placemarks { get; set; } = new();

    /// <summary>Permission status by class name ("Camera", "LocationWhenInUse"); missing: Denied.</summary>
    public Dictionary<string, PermissionStatus> Permissions { get; } = new();
    /// <summary>What the user answers when the app requests a permission; missing: Granted. The status becomes the answer.</summary>
    public Dictionary<string, PermissionStatus> PermissionAnswers { get; } = new();
    /// <summary>Permissions the app requested, in order.</summary>
    public List<string> PermissionRequests { get; } = new();

    /// <summary>Answers to alerts with two buttons, in order: true = accept; none left: cancel.</summary>
    public Queue<bool> AlertAnswers { get; } = new();

    public Version AppVersion { get; set; } = new(1, 0, 0);
    /// <summary>How often the app opened its settings (AppInfo.ShowSettingsUI).</summary>
    public int SettingsShown { get; set; }

    public bool KeepScreenOn { get; set; }

    /// <summary>Contents of Preferences (key, or sharedName/key) and SecureStorage; kept for a restart on the same device.</summary>
    public Dictionary<string, object?> Preferences { get; } = new();
    public Dictionary<string, string> SecureStorage { get; } = new();
}
