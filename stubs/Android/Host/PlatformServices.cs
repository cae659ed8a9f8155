// Stands in for what MAUI Essentials' Android platform provides (Preferences, DeviceInfo,
// AppInfo, VersionTracking, FileSystem, Vibration, MainThread). On plain net10.0 Essentials has
// no platform and throws; this installs stand-ins through Essentials' non-public seams.
// Installing is idempotent: a later install reads the preferences file again, as a restarted app.
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;

namespace Android.App;

internal static class PlatformServices
{
    static readonly object s_lock = new();

    /// <summary>The app's data folder: env BRIMERIA_DATA, default ~/.brimeria.</summary>
    public static string DataFolder
    {
        get
        {
            var folder = Environment.GetEnvironmentVariable("BRIMERIA_DATA");
            if (string.IsNullOrWhiteSpace(folder))
                folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".brimeria");
            return Path.GetFullPath(folder);
        }
    }

    public static void Install()
    {
        lock (s_lock)
        {
            var folder = DataFolder;
            Directory.CreateDirectory(folder);

            // AppInfo and Preferences first: VersionTracking's type setup reads both.
            SetSeam(typeof(AppInfo), "SetCurrent", StandInAppInfo.Instance);
            JsonPreferences.Instance.Load(folder);
            SetSeam(typeof(Preferences), "SetDefault", JsonPreferences.Instance);
            SetSeam(typeof(DeviceInfo), "SetCurrent", StandInDeviceInfo.Instance);
            SetSeam(typeof(FileSystem), "SetCurrent", new StandInFileSystem(folder));
            SetSeam(typeof(Vibration), "SetDefault", StandInVibration.Instance);

            // Essentials' own implementation over these preferences and this AppInfo.
            var versionTrackingType = typeof(VersionTracking).Assembly.GetType("Microsoft.Maui.ApplicationModel.VersionTrackingImplementation", throwOnError: true)!;
            var versionTracking = Activator.CreateInstance(versionTrackingType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { JsonPreferences.Instance, StandInAppInfo.Instance }, null)!;
            SetSeam(typeof(VersionTracking), "SetDefault", versionTracking);

            var setMainThread = typeof(MainThread).GetMethod("SetCustomImplementation", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new MissingMethodException(nameof(MainThread), "SetCustomImplementation");
            setMainThread.Invoke(null, new object[] { new Func<bool>(() => UiLooper.Main.IsCurrent), new Action<Action>(action => UiLooper.Main.Post(action)) });

            // Named font sizes (FontSize="Large") come from the platform, as on Android.
            Microsoft.Maui.Controls.DependencyService.RegisterSingleton<Microsoft.Maui.Controls.Internals.IFontNamedSizeService>(StandInFontSizes.Instance);
        }
    }

    static void SetSeam(Type type, string method, object implementation)
    {
        var setter = type.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            ?? throw new MissingMethodException(type.FullName, method);
        setter.Invoke(null, new[] { implementation });
    }
}

internal sealed class StandInAppInfo : IAppInfo
{
    public static readonly StandInAppInfo Instance = new();

    public string PackageName => "com.example.brimeria";
    public string Name => "LORVOTIX";
    public string VersionString => "1.0";
    public Version Version => new(1, 0);
    public string BuildString => "1";
    public AppTheme RequestedTheme => AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Packaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;

    public void ShowSettingsUI()
    {
    }
}

internal sealed class StandInDeviceInfo : IDeviceInfo
{
    public static readonly StandInDeviceInfo Instance = new();

    public string Model => "Handheld";
    public string Manufacturer => "Stand-in";
    public string Name => "handheld";
    // Android 13, API 33, as Build.VERSION.SdkInt says.
    public string VersionString => "13";
    public Version Version => new(13, 0);
    public DevicePlatform Platform => DevicePlatform.Android;
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Physical;
}

internal sealed class StandInFileSystem : IFileSystem
{
    public StandInFileSystem(string dataFolder)
    {
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(dataFolder, "files")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(dataFolder, "cache")).FullName;
    }

    public string CacheDirectory { get; }

    public string AppDataDirectory { get; }

    /// <summary>
    /// The app package's files are the build output's: the name is looked up in
    /// AppContext.BaseDirectory, then in its Resources/Raw folder.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename)
    {
        var path = Find(filename) ?? throw new FileNotFoundException($"No app package file '{filename}' in {AppContext.BaseDirectory}", filename);
        return Task.FromResult<Stream>(File.OpenRead(path));
    }

    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(Find(filename) != null);

    static string? Find(string filename)
    {
        ArgumentNullException.ThrowIfNull(filename);
        var relative = filename.Replace('\\', '/').TrimStart('/');
        foreach (var folder in new[] { AppContext.BaseDirectory, Path.Combine(AppContext.BaseDirectory, "Resources", "Raw") })
        {
            var path = Path.Combine(folder, relative);
            if (File.Exists(path))
                return path;
        }
        return null;
    }
}

internal sealed class StandInVibration : IVibration
{
    public static readonly StandInVibration Instance = new();

    /// <summary>Reported as supported, as on a handheld; a vibration does nothing here.</summary>
    public bool IsSupported => true;

    public void Vibrate()
    {
    }

    public void Vibrate(TimeSpan duration)
    {
    }

    public void Cancel()
    {
    }
}

/// <summary>The named font sizes of Android, in device-independent units.</summary>
internal sealed class StandInFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
{
    public static readonly StandInFontSizes Instance = new();

    public double GetNamedSize(Microsoft.Maui.Controls.NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        Microsoft.Maui.Controls.NamedSize.Micro => 10,
        Microsoft.Maui.Controls.NamedSize.Small => 14,
        Microsoft.Maui.Controls.NamedSize.Medium => 17,
        Microsoft.Maui.Controls.NamedSize.Large => 22,
        Microsoft.Maui.Controls.NamedSize.Body => 16,
        Microsoft.Maui.Controls.NamedSize.Header => 96,
        Microsoft.Maui.Controls.NamedSize.Title => 24,
        Microsoft.Maui.Controls.NamedSize.Subtitle => 16,
        Microsoft.Maui.Controls.NamedSize.Caption => 12,
        _ => 14,
    };
}
