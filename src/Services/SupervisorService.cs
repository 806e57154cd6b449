using System.ComponentModel;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Services;

/// <summary>
/// Installs, updates and uninstalls the Eclipse Supervisor through its Chocolatey package, and
/// watches its install and its Windows service.
/// </summary>
public class SupervisorService : INotifyPropertyChanged
{
    private static readonly IToolboxLogger Logger = new Logger(typeof(SupervisorService));
    private const string ServiceName = "DRADEREXEclipse";
    private const string PackageName = "draderex-eclipse-supervisor";
    private static readonly string ExecutablePath = Path.Combine(@"C:\Program Files\DRADEREX Controls\DRADEREX.Eclipse", "DRADEREX.Eclipse.Supervisor.exe");

    private readonly VersionService _versionService;
    private Version? _installedVersion;
    private bool _isRunning;

    public SupervisorService(VersionService versionService)
    {
        _versionService = versionService;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    public event EventHandler<double>? ProgressUpdated;
    public event EventHandler<string>? ProgressMessageUpdated;
    public event EventHandler<string>? StatusMessageReceived;
    public event EventHandler<string>? StatusErrorReceived;

    public bool IsInstalled => InstalledVersion != null;

    public Version? InstalledVersion
    {
        get => _installedVersion;
        private set
        {
            if (_installedVersion == value) return;
            _installedVersion = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(InstalledVersion)));
        }
    }

    public bool IsRunning
    {
        get => _isRunning;
        private set
        {
            if (_isRunning == value) return;
            _isRunning = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsRunning)));
        }
    }

    /// <summary>
    /// Installs or upgrades to the version the portal offers; true when that version is then
    /// installed and Chocolatey reported no error.
    /// </summary>
    public async Task<bool> InstallOrUpdateAsync()
    {
        var version = _versionService.SupervisorVersion.Version;
        StatusMessageReceived?.Invoke(this, $"Installing Eclipse Supervisor {version}...");
        var success = await RunChocolateyAsync($"upgrade {PackageName} --version {version} -y");
        StatusMessageReceived?.Invoke(this, string.Empty);
        return success && InstalledVersion == version;
    }

    public async Task<bool> UninstallAsync()
    {
        return await RunChocolateyAsync($"uninstall {PackageName} -y") && !IsInstalled;
    }

    /// <summary>
    /// Output lines become progress messages, each moving progress on by ten up to 90; error lines
    /// go to StatusErrorReceived and make the run a failure.
    /// </summary>
    private async Task<bool> RunChocolateyAsync(string arguments)
    {
        var lines = 0;
        var failed = false;
        ProgressUpdated?.Invoke(this, 0);
        await FileSystem.RunCommand("choco", arguments,
            output =>
            {
                ProgressMessageUpdated?.Invoke(this, output);
                ProgressUpdated?.Invoke(this, Math.Min(++lines * 10, 90));
                return Task.CompletedTask;
            },
            error =>
            {
                failed = true;
                StatusErrorReceived?.Invoke(this, error);
                return Task.CompletedTask;
            });
        ProgressUpdated?.Invoke(this, 100);
        Refresh();
        return !failed;
    }

    private void Refresh()
    {
        InstalledVersion = FileSystem.GetFileVersion(ExecutablePath);
        IsRunning = IsInstalled && FileSystem.IsServiceRunning(ServiceName);
    }

    /// <summary>
    /// Reads the install and the service at once, then every five seconds until cancelled.
    /// </summary>
    public async Task Start(CancellationToken token)
    {
        Logger.Info("Starting Eclipse Supervisor monitor");
        Refresh();
        while (!token.IsCancellationRequested)
        {
            await Task.Delay(5000, token).ContinueWith(_ => { });
            await Task.Run(Refresh);
        }
    }
}
