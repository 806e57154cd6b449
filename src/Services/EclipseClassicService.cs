/*
 * Manages a desktop application installed under a fixed folder: it detects whether the application
 * is installed and which file version it has, then downloads a zip package and backs up the
 * current folder. It then extracts the package over that folder and relaunches the program. Start
 * must run first: it copies the package and release-notes URLs from the version service and sets
 * the installed state and version. It then returns a polling loop that raises an event whenever
 * the running state of two processes flips. BeginInstallAsync runs directory setup, download,
 * install and launch in that order, passing the zip and backup paths between steps through fields.
 */
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Utility;
using Version = System.Version;

namespace DRADEREX.Eclipse.Toolbox.Services;

public class EclipseClassicService
{
    private const string _installLocation = "C:\\eclipse\\";
    /// <summary>
    /// The presence of this executable is what marks the application as installed, and its file
    /// version becomes the installed version.
    /// </summary>
    private const string _fileToCheck = _installLocation + "xllink.exe";
    private const string _xllinkName = "xllink";
    private const string _xlcommName = "xlcomm";
    private readonly VersionService _versionService;
    private bool _isInstalled;
    /// <summary>
    /// Nullable so the first poll always differs from it and raises the running-status event, even
    /// when nothing is running.
    /// </summary>
    private bool? _isRunning;
    /// <summary>
    /// Both paths stay empty until SetupDirectories fills them, so BeginDownload and Install only
    /// work after it has run.
    /// </summary>
    private string _backupPath = string.Empty;
    private string _zipFilePath = string.Empty;

    public EclipseClassicService(VersionService versionService)
    {
        _versionService = versionService;
        // Empty handlers let the class invoke these events directly, as in OnProgressUpdate(0),
        // without throwing when nobody has subscribed.
        OnProgressUpdate = _ => { };
        OnProgressMessageUpdated = _ => { };
        OnClassicRunningStatusChanged = _ => { };
        OnInstallStatusChanged = _ => { };
    }

    private static readonly IToolboxLogger Logger = new Logger(typeof(EclipseClassicService));
    public string ReleaseNotesUrl { get; set; }
    public Version InstalledVersion { get; private set; }
    public string PackageUrl { get; set; }

    public bool IsInstalled
    {
        get => _isInstalled;
        private set
        {
            // The event fires only on an actual change, so repeated assignments of the same value
            // stay silent.
            if (_isInstalled == value)
            {
                return;
            }

            _isInstalled = value;
            OnInstallStatusChanged?.Invoke(value);
        }
    }

    public string InstallLocation => _installLocation;

    public event Action<int> OnProgressUpdate;
    public event Action<string> OnProgressMessageUpdated;
    public event Action<bool> OnClassicRunningStatusChanged;
    public event Action<bool> OnInstallStatusChanged;

    /// <summary>
    /// PackageUrl and InstalledVersion come from Start, so Start must have run before this; each
    /// step throws straight out, leaving later steps undone.
    /// </summary>
    public async Task BeginInstallAsync()
    {
        Logger.Info("Beginning install");
        SetupDirectories();
        await BeginDownload();
        Install();
        LaunchApplication();
    }

    /// <summary>
    ///     Launch the xllink.exe application.
    /// </summary>
    public void LaunchApplication()
    {
        Logger.Info($"Launching application {_xllinkName} at {_installLocation}");
        Utility.FileSystem.LaunchProcess(_installLocation, $"{_xllinkName}.exe", false);
    }

    /// <summary>
    ///     Setup the required directories for the installation process.
    /// </summary>
    private void SetupDirectories()
    {
        Logger.Info("Setting up required directories");
        var tempPath = Path.GetTempPath();
        // The zip is named after the available version, so version 2.1.0 gives "<temp>2.1.0.zip",
        // since GetTempPath ends with a separator.
        _zipFilePath = tempPath + _versionService.EclipseClassicVersion.Version + ".zip";
        _backupPath = Environment.ExpandEnvironmentVariables("%PROGRAMDATA%\\DRADEREX Controls\\DRADEREX.Eclipse.Toolbox\\Backups\\");

        Logger.Debug($"Temp Path: {tempPath}");
        Logger.Debug($"Zip File Path: {_zipFilePath}");
        Logger.Debug($"Backup Path: {_backupPath}");

        FileSystem.CreateDirectory(_installLocation);
        FileSystem.CreateDirectory(_backupPath);
    }

    /// <summary>
    ///     Downloads the file from the server.
    /// </summary>
    private async Task BeginDownload()
    {
        Logger.Info("Beginning download");
        OnProgressMessageUpdated("Downloading");
        using var client = new HttpClient();
        // ResponseHeadersRead returns once headers arrive, so the body is streamed to disk instead
        // of buffered in memory.
        using var response = await client.GetAsync(PackageUrl, HttpCompletionOption.ResponseHeadersRead);
        Logger.Info($"Response status code: {response.StatusCode}");
        response.EnsureSuccessStatusCode();
        Logger.Info("Reading in response stream");
        Logger.Debug($"Content Length: {response.Content.Headers.ContentLength}");
        using var stream = await response.Content.ReadAsStreamAsync();
        using var fileStream = new FileStream(_zipFilePath, FileMode.Create);
        var buffer = new byte[8192];
        var totalBytesRead = 0L;
        // Without a Content-Length header, totalBytes is 0 and no percentage is reported during
        // the download.
        var totalBytes = response.Content.Headers.ContentLength ?? 0;
        int bytesRead;
        while ((bytesRead = await stream.ReadAsync(buffer)) > 0)
        {
            await fileStream.WriteAsync(buffer.AsMemory(0, bytesRead));
            totalBytesRead += bytesRead;
            if (totalBytes > 0)
            {
                // The double cast avoids integer division: 4,096 of 16,384 bytes gives 0.25 * 100
                // = 25.
                var progress = (int)((double)totalBytesRead / totalBytes * 100);
                OnProgressUpdate(progress);
            }
        }

        Logger.Info("Download complete");
        OnProgressMessageUpdated("Complete");
    }

    /// <summary>
    ///     Determines the installed version of the Eclipse Classic application.
    /// </summary>
    /// <returns>The installed version of the Eclipse Classic application, or null if it is not installed.</returns>
    private Version GetInstalledVersion()
    {
        Logger.Info("Getting installed version");
        Logger.Debug($"IsInstalled: {IsInstalled}");
        Logger.Debug($"File to check: {_fileToCheck}");
        // Depends on IsInstalled already being set, by Start from the file's existence or by
        // Install after extraction.
        if (IsInstalled)
        {
            var versionString = FileSystem.GetFileVersion(_fileToCheck);
            Logger.Info($"Installed version: {versionString}");
            return versionString;
        }

        Logger.Info("No installed version found");
        return null;
    }

    /// <summary>
    ///     Installs the specified version of the software.
    /// </summary>
    private void Install()
    {
        Logger.Info("Installing");
        OnProgressMessageUpdated("Installing");
        OnProgressUpdate(0);
        // Running processes are stopped before their folder is zipped and overwritten.
        ShutdownClassic();

        // The backup is named after the version installed before extraction, such as "1.4.2.zip";
        // on a first install Start set 0.0.0, giving "0.0.0.zip".
        var outputFileName = @$"{_backupPath}{InstalledVersion}.zip";

        Logger.Info($"Backing up to {outputFileName}");
        FileSystem.ZipDirectory(_installLocation, outputFileName, ShouldIgnoreFileOrFolder);
        Logger.Info($"Extracting to {_installLocation}");
        OnProgressMessageUpdated("Extracting");
        FileSystem.ExtractFile(_zipFilePath, _installLocation);
        OnProgressMessageUpdated("Extracting Complete");
        IsInstalled = true;
        // Falls back to 0.0.0 when no version is returned, matching Start.
        InstalledVersion = GetInstalledVersion() ?? new Version("0.0.0");
        OnProgressUpdate(100);
        OnProgressMessageUpdated("Installing Complete");
    }

    /// <summary>
    ///     Shuts down the classic Eclipse application.
    /// </summary>
    public void ShutdownClassic()
    {
        var xlshdown = "xlshdown";

        // The shutdown program is launched only when either process runs; afterwards the code
        // waits for all three, including the shutdown program itself, to exit.
        var shouldShutdown = FileSystem.IsProcessRunning(_xllinkName) || FileSystem.IsProcessRunning(_xlcommName);

        if (shouldShutdown)
        {
            Logger.Info("Shutting down Eclipse Classic");
            OnProgressMessageUpdated("Shutting Down Eclipse Classic");
            FileSystem.LaunchProcess(_installLocation, $"{xlshdown}.exe", false);
            OnProgressMessageUpdated("Waiting for running processes to exit");
            FileSystem.WaitForProcessToExit(_xllinkName);
            FileSystem.WaitForProcessToExit(_xlcommName);
            FileSystem.WaitForProcessToExit(xlshdown);
        }
    }

    /// <summary>
    ///     Determines whether a file should be ignored based on certain criteria.
    /// </summary>
    /// <param name="file">The file to check.</param>
    /// <returns>True if the file should be ignored, otherwise false.</returns>
    private bool ShouldIgnoreFileOrFolder(FileInfo file)
    {
        Logger.Trace($"Checking if {file.FullName} should be ignored");
        // Matches "backup" anywhere in the full path, case-insensitively, so whole backup folders
        // are left out of the zip too.
        if (file.FullName.IndexOf("backup", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            return true;
        }

        // History .dbf files are dropped from the backup only when their name date is over six
        // months old; newer ones are kept.
        if (file.FullName.IndexOf("history", StringComparison.OrdinalIgnoreCase) >= 0 &&
            Path.GetExtension(file.FullName).Equals(".dbf", StringComparison.OrdinalIgnoreCase) &&
            IsDateOlderThanSixMonths(file.Name))
        {
            return true;
        }

        Logger.Trace($"File {file.FullName} should not be ignored");
        return false;
    }

    /// <summary>
    ///     Determines whether the date in a file name in the format A##YYYYMMDD.DBF is older than six months.
    /// </summary>
    /// <param name="name">The name of the file.</param>
    /// <returns>True if the date is older than six months or cannot be read.</returns>
    private bool IsDateOlderThanSixMonths(string name)
    {
        Logger.Trace($"Checking if {name} is older than six months");
        // The length check keeps Substring(3, 8) in range; shorter names count as old and are
        // skipped.
        if (name.Length < 11)
        {
            return true;
        }

        // Takes the eight characters after a three-character prefix, so "H0120240115.DBF" yields
        // "20240115".
        var datePart = name.Substring(3, 8);
        if (DateTime.TryParseExact(datePart, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var date))
        {
            // The parsed date has a midnight time and is compared with local now minus six months.
            var sixMonthsAgo = DateTime.Now.AddMonths(-6);
            return date < sixMonthsAgo;
        }

        return true; // Default to true if date parsing fails
    }

    /// <summary>
    ///     Monitors the running status of a specified process asynchronously.
    /// </summary>
    /// <param name="token">A task monitoring token.</param>
    private async Task MonitorProcessRunningAsync(CancellationToken token)
    {
        // The delay grows by one second per pass; after reaching 10 seconds it resets, so waits
        // cycle 2, 3, …, 10, then 1, 2 seconds.
        var sleepTime = 1000;
        while (!token.IsCancellationRequested)
        {
            // Process checks run on a pool thread; the result is true if either process is found.
            var isRunning = await Task.Run(() => (new List<string> { _xllinkName, _xlcommName })
                .Any(p => FileSystem.IsProcessRunning(p)));
            if (isRunning != _isRunning)
            {
                Logger.Trace($"Eclipse Classic running status changed to {isRunning}");
                _isRunning = isRunning;
                OnClassicRunningStatusChanged?.Invoke(isRunning);
            }

            if (sleepTime < 10000)
            {
                sleepTime += 1000;
            }
            else
            {
                sleepTime = 1000;
            }

            // ContinueWith absorbs the cancellation from Task.Delay, so the loop ends through its
            // while condition instead of throwing.
            await Task.Delay(sleepTime, token).ContinueWith(_ => { });
        }
    }

    /// <summary>
    /// Returns (false, null) when cont.dat is absent; otherwise the result comes from the TryParse
    /// extension applied to the file's text.
    /// </summary>
    public (bool, ContDat) GetEclipseSerialNumber()
    {
        var contDatFile = Path.Combine(_installLocation, "cont.dat");
        Logger.Debug($"Getting Eclipse serial number from {contDatFile}");
        if (File.Exists(contDatFile))
        {
            return File.ReadAllText(contDatFile).TryParse();
        }

        return (false, null);
    }


    /// <summary>
    ///     Starts the Eclipse Classic toolbox service.
    /// </summary>
    /// <returns>A task representing the asynchronous operation.</returns>
    public Task Start(CancellationToken token)
    {
        // PackageUrl is only set here, so the download in BeginInstallAsync needs Start to have
        // run first.
        var versionInformation = _versionService.EclipseClassicVersion;

        Logger.Debug($"Version: {versionInformation.Version}");
        Logger.Debug($"Release Notes: {versionInformation.ReleaseNotesUrl}");
        Logger.Debug($"Package: {versionInformation.PackageUrl}");
        ReleaseNotesUrl = versionInformation.ReleaseNotesUrl;
        PackageUrl = versionInformation.PackageUrl;

        IsInstalled = FileSystem.FileExists(_fileToCheck);
        Logger.Debug($"IsInstalled: {IsInstalled}");

        InstalledVersion = GetInstalledVersion() ?? new Version("0.0.0");
        Logger.Debug($"InstalledVersion: {InstalledVersion}");

        // The returned task keeps polling until the token is cancelled, so callers should not
        // await it before installing.
        return MonitorProcessRunningAsync(token);
    }
}
