/*
 * Installs, upgrades and watches a local RavenDB server on Windows, and reports state changes to a
 * UI through events. Start runs one status pass, then repeats it every 60 seconds, probing
 * Chocolatey, the install file and the server's HTTP version endpoint to set IsInstalled,
 * InstalledVersion and IsRunning. InstallOrUpdateIfNecessaryAsync drives installs: it ensures
 * Chocolatey, picks fresh install, upgrade or no action, and stops and restarts the service around
 * an upgrade. PowerShell script output comes back through the information and error callbacks.
 * Those callbacks share _isMidInstall and _messagesReceived with the install path to track
 * progress and failure.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Velopack;
using System.ServiceProcess;
using DRADEREX.Eclipse.Toolbox.Utility;
using static DRADEREX.Eclipse.Toolbox.Utility.Enums;
using System.Net.Http;
using System.Net.Http.Json;
using Raven.Client.Documents;
using Raven.Client.ServerWide;
using Raven.Client.ServerWide.Operations;
using Raven.Client.Exceptions;


namespace DRADEREX.Eclipse.Toolbox.Services;

public class RavenDbService
{
    /// <summary>
    /// Property setters and status helpers raise these events through Post on the captured UI
    /// context, not on the calling thread.
    /// </summary>
    public event Action<bool>? OnRunningStatusChanged;
    public event Action? OnVersionChanged;
    public event Action<bool>? OnInstallStatusChanged;

    public event Action<ProgressMessageType>? OnProgressMessageTypeChanged;
    public event Action<string>? OnProgressMessageUpdate;
    /// <summary>
    /// Unlike the other events, this one is invoked directly on whatever thread runs the script
    /// callback or install method.
    /// </summary>
    public event Action<int>? OnProgressUpdate;

    public event Action<string>? OnInstallOutputUpdate;

    public static readonly string ServiceName = "RavenDB";

    private static readonly IToolboxLogger Logger = new Logger(typeof(RavenDbService));
    /// <summary>
    /// Set only by SetInstalledStatus. It is true when `choco list ravendb` output lacks the "0
    /// packages installed" text.
    /// </summary>
    private bool _installedWithChoco;
    /// <summary>
    /// Nullable so the first assignment fires OnRunningStatusChanged even when it is false, because
    /// null differs from false.
    /// </summary>
    private bool? _ravenRunning;
    private bool _isInstalled;
    private Version _installedVersion;
    /// <summary>
    /// Count of information lines from the current script run. It is reset before each script and
    /// drives the progress percentage.
    /// </summary>
    private int _messagesReceived;
    /// <summary>
    /// Captured once in the constructor. Every UI-facing event except OnProgressUpdate is
    /// marshalled through it.
    /// </summary>
    private readonly SynchronizationContext? _uiContext;
    /// <summary>
    /// True from the start of InstallWithChocolateyAsync until the first script error or the
    /// completion callback. Its value after the scripts tells whether they succeeded.
    /// </summary>
    private bool _isMidInstall;
    private string? _license;

    public RavenDbService()
    {
        // The service must be created on a thread with a SynchronizationContext, normally the UI
        // thread, or construction throws.
        _uiContext = SynchronizationContext.Current ?? throw new InvalidOperationException("UI context is not available.");
        OnProgressUpdate = _ => { };
        OnProgressMessageUpdate = _ => { };
        OnProgressMessageTypeChanged = _ => { };
        OnVersionChanged = () => { };
        OnRunningStatusChanged = _ => { };
        OnInstallStatusChanged = _ => { };
        OnInstallOutputUpdate = _ => { };
    }

    /// <summary>
    /// Starts false. It is set by the Chocolatey install attempt and the status pass, and once true
    /// the status pass skips re-running choco.
    /// </summary>
    public bool IsChocoInstalled
    {
        get;
        set;
    }

    /// <summary>
    /// Steps run in a fixed order: Chocolatey first, then the not-installed case, the 6.0.0 floor,
    /// and the non-Chocolatey case. Each can return early. For example, an installed 6.0.5 with
    /// target 6.1.0 and a Chocolatey install leads to the upgrade path. An installed 7.0 with
    /// target 6.1 falls through to the final true.
    /// </summary>
    public async Task<bool> InstallOrUpdateIfNecessaryAsync(Version targetVersion)
    {
        if (IsChocoInstalled == false)
        {
            IsChocoInstalled = await InstallChocolatey();

            if (IsChocoInstalled == false)
            {
                SendStatusError("Unable to install chocolatey");
                return false;
            }

            SendStatusMessage("Chocolatey was installed successfully.");
        }

        if (IsInstalled == false)
        {
            Logger.Debug("RavenDB is not installed");
            return await InstallWithChocolateyAsync(targetVersion, true);
        }

        // A missing or older-than-6 install is rejected before any upgrade, even when it was
        // installed with Chocolatey.
        if (InstalledVersion < new Version("6.0.0"))
        {
            SendStatusError($"RavenDB 6 or higher is required to be installed. You have {InstalledVersion}. Please upgrade to the latest version of RavenDB first.");
            return false;
        }

        // A non-Chocolatey install that is equal to or newer than the target is still accepted,
        // because this check applies only when an upgrade would be needed.
        if (_installedWithChoco == false && InstalledVersion < targetVersion)
        {
            Logger.Debug("RavenDB is not installed with Chocolatey");
            SendStatusError("RavenDB is not installed with Chocolatey. Please install RavenDB with Chocolatey first.");
            return false;
        }

        if (InstalledVersion == targetVersion)
        {
            Logger.Debug($"RavenDB is already installed with the requested version");
            return true;
        }

        Logger.Debug($"RavenDB is already installed at version {InstalledVersion}.");
        if (InstalledVersion < targetVersion)
        {
            // Captured before stopping, so the service is restarted only if it was running when
            // the upgrade began.
            var wasRunning = IsRunning;
            if (wasRunning)
            {
                Logger.Debug("Stopping RavenDB service before update");
                StopService();
                
                // Polls once a second for up to two minutes. An exception while checking ends the
                // loop early, and then no timeout error is reported because the deadline has not
                // passed.
                var timeout = DateTime.Now.AddMinutes(2);
                while (DateTime.Now < timeout)
                {
                    await Task.Delay(1000);
                    try
                    {
                        if (!FileSystem.IsServiceRunning(ServiceName))
                        {
                            Logger.Debug("RavenDB service has stopped");
                            break;
                        }
                        Logger.Debug("Waiting for RavenDB service to stop...");
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error checking RavenDB service status");
                        break;
                    }
                }

                if (DateTime.Now >= timeout)
                {
                    Logger.Error(new TimeoutException("Timeout waiting for RavenDB service to stop after 2 minutes"));
                    SendStatusError("Failed to stop RavenDB service within 2 minutes");
                    return false;
                }
            }
            
            // Passing false skips the configure script and the first-install service start, since
            // the restart below handles this path.
            var updateSuccess = await InstallWithChocolateyAsync(targetVersion, false);

            // Restart the service if it was running before, also after a failed update
            if (wasRunning)
            {
                Logger.Debug("Restarting RavenDB service after update");
                StartService();
                
                var timeout = DateTime.Now.AddMinutes(2);
                while (DateTime.Now < timeout)
                {
                    await Task.Delay(1000);
                    try
                    {
                        if (FileSystem.IsServiceRunning(ServiceName))
                        {
                            Logger.Debug("RavenDB service has started");
                            break;
                        }
                        Logger.Debug("Waiting for RavenDB service to start...");
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error checking RavenDB service status");
                        break;
                    }
                }

                // When a restart fails, the status error is shown, but updateSuccess is still
                // returned, because it tells of the upgrade alone.
                if (DateTime.Now >= timeout)
                {
                    Logger.Error(new TimeoutException("Timeout waiting for RavenDB service to start after 2 minutes"));
                    SendStatusError("Failed to start RavenDB service within 2 minutes");
                }
            }
            
            return updateSuccess;
        }

        Logger.Debug("Raven does not need upgrading.");
        return true;
    }

    /// <summary>
    /// Success is judged afterwards by running choco, not by the script's output. Script lines
    /// still update progress and the install output through the callbacks.
    /// </summary>
    private async Task<bool> InstallChocolatey()
    {
        var scriptLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "install-choco.ps1");
        _messagesReceived = 0;
        await FileSystem.RunAndMonitorPowershell(scriptLocation, ScriptInformationCallback, ScriptErrorCallback, null, null);
        Logger.Debug("Chocolatey installation completed. Checking success...");
        var successCheck = CheckChocoInstalled();
        Logger.Debug("Chocolatey installation was " + (successCheck ? "" : "not ") + "successful.");
        return successCheck;
    }

    public void StopService()
    {
        Logger.Info("Stopping RavenDb Service");
        FileSystem.StopService(ServiceName);
    }

    public void StartService()
    {
        Logger.Info("Starting RavenDb Service");
        FileSystem.StartService(ServiceName);
    }

    /// <summary>
    /// Returns true only for a success status whose JSON root has a ProductVersion property. A
    /// connection failure, a parse failure or any other status gives false.
    /// </summary>
    public async Task<bool> ValidatePortAsync()
    {
        try
        {
            using var client = new HttpClient();
            using var response = await client.GetAsync($"http://localhost:{Port}/build/version");

            if (response.IsSuccessStatusCode)
            {
                var responseContent = await response.Content.ReadAsStringAsync();
                var jsonDoc = System.Text.Json.JsonDocument.Parse(responseContent);
                if (jsonDoc.RootElement.TryGetProperty("ProductVersion", out _))
                {
                    return true;
                }

                Logger.Debug($"Port check call returned http success, but unexpected response json. Treating as failure. Data was {jsonDoc}");
            }
        }
        catch (Exception ex) when (ex is HttpRequestException or System.Text.Json.JsonException)
        {
            Logger.Error(ex, "Unable to connect to RavenDb for port check");
        }

        return false;
    }
    
    /// <summary>
    /// A non-success HTTP status returns false with no message. Only a failed request logs and
    /// shows the status error.
    /// </summary>
    public async Task<bool> CheckIfEclipseDatabaseExistsAsync()
    {
        try
        {
            using var client = new HttpClient();
            using var response = await client.GetAsync($"http://localhost:{Port}/admin/databases?name=Eclipse");

            return response.IsSuccessStatusCode;
        }
        catch (HttpRequestException ex)
        {
            Logger.Error(ex);
            SendStatusError("Eclipse database does not exist. Please create the Eclipse database first.");
            return false;
        }
    }

    /// <summary>
    /// The store is disposed when the method returns. The Eclipse database is created with document
    /// and revision compression turned off.
    /// </summary>
    public async Task<bool> CreateEclipseDatabaseAsync()
    {
        using var store = new DocumentStore
        {
            Urls = new[] { $"http://localhost:{Port}/" }
        }.Initialize();

        try
        {
            var record = new DatabaseRecord("Eclipse")
            {
                DocumentsCompression = new DocumentsCompressionConfiguration
                {
                    CompressRevisions = false,
                    CompressAllCollections = false
                }
            };

            await store.Maintenance.Server.SendAsync(new CreateDatabaseOperation(record)).ConfigureAwait(false);
            return true;
        }
        catch (ConcurrencyException)
        {
            return true;
        }
    }

    /// <summary>
    /// Runs choco with no arguments and looks for "Chocolatey v" in its output. A Win32Exception,
    /// which Process start raises when the executable cannot be launched, means false.
    /// </summary>
    private bool CheckChocoInstalled()
    {
        try
        {
            return FileSystem.RunCommandAndMonitorForOutput("choco", "", "Chocolatey v");
        }
        catch (Win32Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Reads installed state from three sources in order: Chocolatey, then the install file, then,
    /// only if installed, the HTTP API or file version. It runs once at Start and then once per
    /// monitor cycle.
    /// </summary>
    private async Task SetInstalledStatus()
    {
        if (!IsChocoInstalled)
        {
            IsChocoInstalled = CheckChocoInstalled();
        }

        // Find out if it's installed with Chocolatey
        if (IsChocoInstalled)
        {
            // Any output other than the "0 packages installed" text is treated as a Chocolatey
            // install of RavenDB.
            _installedWithChoco = !FileSystem.RunCommandAndMonitorForOutput("choco", "list ravendb", "0 packages installed");
            if (!_installedWithChoco)
            {
                Logger.Debug("RavenDB is NOT installed with Chocolatey");
            }
        }
        else
        {
            _installedWithChoco = false;
        }

        // Make sure it is installed at the expected location
        IsInstalled = _installedWithChoco || File.Exists(InstallLocation);

        if (IsInstalled)
        {
            await SetVersionAndRunningStatus();
        }
    }

    /// <summary>
    /// Returns null when the server cannot be reached or returns JSON that cannot be read, so
    /// callers treat null as not running.
    /// </summary>
    private async Task<RavenVersionDto?> TryGetRavenVersion()
    {
        try
        {
            var url = $"http://localhost:{Port}/build/version";
            using var client = new HttpClient();
            return await client.GetFromJsonAsync<RavenVersionDto>(url);
        }
        catch (Exception ex) when (ex is HttpRequestException or System.Text.Json.JsonException)
        {
            return null;
        }
    }
    
    private record RavenVersionDto(string FullVersion);

    /// <summary>
    /// A reachable API sets both version and running status. An unreachable one marks the service
    /// stopped and falls back to the executable's file version.
    /// </summary>
    private async Task SetVersionAndRunningStatus()
    {
        // Attempt to set the version based on the status api
        var status = await TryGetRavenVersion();
        if (status == null)
        {
            Logger.Debug("RavenDB status api not available ");
            IsRunning = false;

            // But we can still attempt to get the version based on file location
            SetInstalledVersionFromFiles();
            return;
        }
        
        // When the version text does not parse, the method returns without changing
        // InstalledVersion or IsRunning, so both keep their previous values.
        if (!Version.TryParse(status.FullVersion, out var version))
        {
            Logger.Debug("Got unparseable RavenDb version number: " + status.FullVersion);
            return;
        }

        InstalledVersion = version;
        IsRunning = true;
    }

    private void SetInstalledVersionFromFiles()
    {
        var version = FileSystem.GetFileVersion(InstallLocation);
        if (version != null)
        {
            var parts = version.ToString().Split('.');
            if (parts.Length > 3)
            {
                version = new Version(string.Join(".", parts.Take(3)));
            }
            InstalledVersion = version;
        }
    }
    
    /// <summary>
    /// The result reflects only whether the scripts reported errors. Failures in the config rewrite
    /// or the service start are logged or shown but do not change it.
    /// </summary>
    private async Task<bool> InstallWithChocolateyAsync(Version version, bool isFirstInstall)
    {
        Logger.Debug("Raven is " + (IsInstalled ? "installed" : "not installed"));
        Logger.Debug($"Upgrading RavenDB to version {version}");
        OnProgressUpdate?.Invoke(0);

        // We aren't actually anywhere near completion, but we're saying to ignore heartbeats.
        _isMidInstall = true;
        // Created together with setting _isMidInstall. It is released by the error callback on the
        // first script error, or by ScriptOnCompleteCallback otherwise.
        SupervisorLock.CreateLock();
        _messagesReceived = 0;

        // Run the install/upgrade script
        var scriptLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "install-ravendb.ps1");
        // The target version is passed to the script, and its output lines arrive through the two
        // callbacks while it runs.
        await FileSystem.RunAndMonitorPowershell(scriptLocation, ScriptInformationCallback, ScriptErrorCallback, version, null);
        
        // Run the configure script if this is a new installation
        if (isFirstInstall)
        {
            Logger.Debug("Setting up RavenDB as a service because this is the first install");
            _messagesReceived = 0;
            var configureScript = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "configure-ravendb.ps1");
            await FileSystem.RunAndMonitorPowershell(configureScript, ScriptInformationCallback, ScriptErrorCallback, null, null);
        }

        // An error from either script has already ended the install phase.
        var scriptsSucceeded = _isMidInstall;
        // Ends the install phase only if no error did so already. In that case it sets progress to
        // 100 and marks RavenDB installed.
        ScriptOnCompleteCallback();

        // Modify the runtime configuration to disable GC Server mode
        await ModifyRuntimeConfigurationAsync();

        if (string.IsNullOrWhiteSpace(_license))
        {
            Logger.Debug("We do not have a Raven license.");
        }
        else
        {
            Logger.Debug("Writing RavenDb license file");
            // The license is written to a fixed path on drive C, while InstallLocation is derived
            // from the system drive.
            await File.WriteAllTextAsync(@"c:\RavenDb\Server\license.json", _license);
        }

        // Start the service after installation
        if (isFirstInstall)
        {
            Logger.Debug("Starting RavenDB service after installation");
            StartService();
            
            var startTimeout = DateTime.Now.AddMinutes(2);
            while (DateTime.Now < startTimeout)
            {
                await Task.Delay(1000);
                try
                {
                    if (FileSystem.IsServiceRunning(ServiceName))
                    {
                        Logger.Debug("RavenDB service has started");
                        break;
                    }
                    Logger.Debug("Waiting for RavenDB service to start...");
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "Error checking RavenDB service status");
                    break;
                }
            }

            if (DateTime.Now >= startTimeout)
            {
                Logger.Error(new TimeoutException("Timeout waiting for RavenDB service to start after 2 minutes"));
                SendStatusError("Failed to start RavenDB service within 2 minutes");
            }
        }

        // A script that reported errors fails the install; its messages came through the callbacks.
        return scriptsSucceeded;
    }

    private enum ApiResponse
    {
        Success = 0,
        Error = 1,
        NotAvailable = 2
    }

    /// <summary>
    /// Built from the root of the system directory, so a system directory of C:\Windows\System32
    /// gives C:\RavenDB\Server\Raven.Server.Exe. An empty system directory yields a null root,
    /// which falls back to C:\.
    /// </summary>
    public static string InstallLocation => Path.Combine(Path.GetPathRoot(string.IsNullOrEmpty(Environment.SystemDirectory) ? null : Environment.SystemDirectory) ?? "C:\\", @"RavenDB\Server\Raven.Server.Exe");

    public static string LogLocation => Path.Combine(Path.GetPathRoot(string.IsNullOrEmpty(Environment.SystemDirectory) ? null : Environment.SystemDirectory) ?? "C:\\", @"RavenDB\Server\Logs\");

    public Version InstalledVersion
    {
        get => _installedVersion;
        private set
        {
            // Setters raise their event only when the value actually changes, so repeated monitor
            // passes with the same state stay silent.
            if (_installedVersion == value) return;
            Logger.Debug($"Setting installed RavenDB version: {value}");
            _installedVersion = value;
            _uiContext?.Post(_ => OnVersionChanged?.Invoke(), null);
        }
    }

    public bool IsRunning
    {
        get => _ravenRunning == true;
        private set
        {
            if (_ravenRunning == value) return;
            Logger.Debug($"Setting RavenDB running status: {value}");
            _ravenRunning = value;
            // The new value is captured by the posted lambda, so handlers receive the value as it
            // was set even if it changes again before the post runs.
            _uiContext?.Post(_ => OnRunningStatusChanged?.Invoke(value), null);
        }
    }

    public bool IsInstalled
    {
        get => _isInstalled;
        private set
        {
            if (_isInstalled == value) return;
            Logger.Debug($"Setting RavenDB installed status: {value}");
            _isInstalled = value;
            _uiContext?.Post(_ => OnInstallStatusChanged?.Invoke(value), null);
        }
    }

    public int Port => 58085;

    /// <summary>
    /// Rebuilds the JSON with Utf8JsonWriter and copies everything unchanged except
    /// runtimeOptions.configProperties. There, any existing System.GC.Server entry is dropped and a
    /// false one is appended at the end. For example,
    /// {"runtimeOptions":{"configProperties":{"System.GC.Server":true,"A":1}}} becomes
    /// {"runtimeOptions":{"configProperties":{"A":1,"System.GC.Server":false}}}.
    /// </summary>
    private async Task ModifyRuntimeConfigurationAsync()
    {
        try
        {
            Logger.Debug("Modifying RavenDB runtime configuration to disable GC Server mode");
            var configPath = @"C:\RavenDB\Server\Raven.Server.runtimeconfig.json";
            
            // A missing file only logs a warning, and the install continues without the change.
            if (!File.Exists(configPath))
            {
                Logger.Warn($"RavenDB runtime config file not found at {configPath}");
                return;
            }

            var json = await File.ReadAllTextAsync(configPath);
            var jsonDoc = System.Text.Json.JsonDocument.Parse(json);
            
            using var stream = new MemoryStream();
            using var writer = new System.Text.Json.Utf8JsonWriter(stream, new System.Text.Json.JsonWriterOptions { Indented = true });
            
            writer.WriteStartObject();
            
            // Copy all properties except System.GC.Server
            foreach (var property in jsonDoc.RootElement.EnumerateObject())
            {
                if (property.Name == "runtimeOptions")
                {
                    writer.WritePropertyName("runtimeOptions");
                    writer.WriteStartObject();
                    
                    foreach (var runtimeProperty in property.Value.EnumerateObject())
                    {
                        // If runtimeOptions has no configProperties object, nothing is added, and
                        // the GC setting is left as it was.
                        if (runtimeProperty.Name == "configProperties")
                        {
                            writer.WritePropertyName("configProperties");
                            writer.WriteStartObject();
                            
                            foreach (var configProperty in runtimeProperty.Value.EnumerateObject())
                            {
                                if (configProperty.Name != "System.GC.Server")
                                {
                                    writer.WritePropertyName(configProperty.Name);
                                    configProperty.Value.WriteTo(writer);
                                }
                            }
                            
                            // Add System.GC.Server set to false
                            writer.WriteBoolean("System.GC.Server", false);
                            
                            writer.WriteEndObject();
                        }
                        else
                        {
                            writer.WritePropertyName(runtimeProperty.Name);
                            runtimeProperty.Value.WriteTo(writer);
                        }
                    }
                    
                    writer.WriteEndObject();
                }
                else
                {
                    writer.WritePropertyName(property.Name);
                    property.Value.WriteTo(writer);
                }
            }
            
            writer.WriteEndObject();
            // The writer must be flushed before the stream is read, or the buffered output would
            // be missing from the written file.
            await writer.FlushAsync();
            
            var modifiedJson = System.Text.Encoding.UTF8.GetString(stream.ToArray());
            await File.WriteAllTextAsync(configPath, modifiedJson);
            Logger.Debug("Successfully modified RavenDB runtime configuration");
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Failed to modify RavenDB runtime configuration");
        }
    }

    private async Task MonitorForProcessesRunningAsync(CancellationToken token)
    {
        // Each cycle performs a full status refresh, including the choco calls and the HTTP probe,
        // so state can lag actual changes by up to a minute.
        var checkFrequency = TimeSpan.FromSeconds(60);

        while (!token.IsCancellationRequested)
        {
            await SetInstalledStatus();
            // The empty continuation swallows the cancellation of Task.Delay, so the loop ends by
            // checking the token rather than by throwing.
            await Task.Delay(checkFrequency, token).ContinueWith(_ => { });
        }
    }
    
    public void SetLicense(string ravenLicense)
    {
        // Must be called before an install for the license file to be written. A null argument
        // throws, while an empty or blank one is stored but then skipped at write time.
        _license = ravenLicense ?? throw new ArgumentNullException(nameof(ravenLicense));
    }

    public Task Start(CancellationToken token)
    {
        // The first status pass always runs. If the token is already cancelled when that pass
        // ends, the continuation is cancelled and monitoring never starts.
        return SetInstalledStatus().ContinueWith(_ => MonitorForProcessesRunningAsync(token), token).Unwrap();
    }
    
    /// <summary>
    /// The message type and the message text are posted as two separate callbacks, type first, then
    /// text.
    /// </summary>
    private void SendStatusMessage(string message)
    {
        _uiContext?.Post(_ => OnProgressMessageTypeChanged?.Invoke(ProgressMessageType.Info), null);
        _uiContext?.Post(_ => OnProgressMessageUpdate?.Invoke(message), null);
    }

    private void SendStatusError(string message)
    {
        _uiContext?.Post(_ => OnProgressMessageTypeChanged?.Invoke(ProgressMessageType.Error), null);
        _uiContext?.Post(_ => OnProgressMessageUpdate?.Invoke(message), null);
    }

    /// <summary>
    /// Every error line is shown and echoed with an "ERROR: " prefix. Only the first error during
    /// an install clears _isMidInstall and releases the lock, and that marks the install as failed.
    /// </summary>
    private Task ScriptErrorCallback(string e)
    {
        Logger.Debug("Monitored script error: " + e);
        SendStatusError(e);
        
        if (_isMidInstall)
        {
            // We no longer want to ignore non heartbeat messages.
            SupervisorLock.EnsureUnlocked();
            _isMidInstall = false;
        }
        _uiContext?.Post(_ => OnInstallOutputUpdate?.Invoke("ERROR: " + e + Environment.NewLine), null);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Progress rises about 8.3 points per line and is capped at 85. For example, 6 lines give 50,
    /// 10 lines give 83, and 11 or more lines give 85. The jump to 100 happens only in
    /// ScriptOnCompleteCallback.
    /// </summary>
    private Task ScriptInformationCallback(string e)
    {
        Logger.Debug("Monitored script progress: " + e);
        _messagesReceived++;
        SendStatusMessage(e);
        _uiContext?.Post(_ => OnInstallOutputUpdate?.Invoke(e + Environment.NewLine), null);
        OnProgressUpdate?.Invoke((int)Math.Min(_messagesReceived / 12.0 * 100, 85));
        return Task.CompletedTask;
    }

    /// <summary>
    /// Does nothing after a script error, because the error callback has already cleared
    /// _isMidInstall. In that case progress stays below 100 and IsInstalled is not forced to true.
    /// </summary>
    private void ScriptOnCompleteCallback()
    {
        if (_isMidInstall)
        {
            // We no longer want to ignore non heartbeat messages.
            _isMidInstall = false;
            SupervisorLock.EnsureUnlocked();

            OnProgressUpdate?.Invoke(100);  
            IsInstalled = true;
            // This posts OnInstallStatusChanged(true) even when the IsInstalled setter above has
            // already raised it, so handlers can see the event twice.
            _uiContext?.Post(_ => OnInstallStatusChanged?.Invoke(true), null);
        }
    }
}
