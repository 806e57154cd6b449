/*
 * Tracks whether a local server and agent pair is installed, which versions are present and
 * whether each is running, and drives their installation through PowerShell scripts. State sits in
 * private fields behind setters that ignore unchanged values and post change events to the
 * SynchronizationContext captured at construction, so the object must be built on a thread that
 * has one. Start reads versions from the installed executables, then polls two localhost HTTP
 * endpoints in parallel until cancelled. The install methods set IsMidInstall and take
 * SupervisorLock before running a script. Its output lines feed callbacks that raise progress, and
 * on the completion line or any error line they release the lock. QueryBranchVersionAsync runs a
 * separate choco search.
 */
using DRADEREX.Eclipse.Toolbox.Utility;
using static DRADEREX.Eclipse.Toolbox.Utility.Enums;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace DRADEREX.Eclipse.Toolbox.Services;

public class EclipseProService
{
    /// <summary>
    /// Static, so every instance writes through the same logger.
    /// </summary>
    private static readonly IToolboxLogger Logger = new Logger(typeof(EclipseProService));
    /// <summary>
    /// Shape of ServerConfig.json as read by GetServerIdFromInstallation; the default
    /// System.Text.Json options match property names case-sensitively.
    /// </summary>
    public class ServerConfig
    {
        public string ServerId { get; set; }
        public string RavenUrl { get; set; }
        public string RavenDatabase { get; set; }
    }

    private bool _isInstalled;
    private Version _installedVersion;
    private Version _installedAgentVersion;
    /// <summary>
    /// Null until the first status check, so even a first result of false differs from null and
    /// raises OnProServerRunningStatusChanged(false).
    /// </summary>
    private bool? _proServerRunning;
    private bool? _proAgentRunning;
    /// <summary>
    /// Every event except OnProgressUpdate is raised through Post on this context, so handlers run
    /// on the thread that constructed the service.
    /// </summary>
    private readonly SynchronizationContext _uiContext;
    /// <summary>
    /// Counts info lines from the current script run and is reset at the start of each install; it
    /// is the only input to the progress percentage.
    /// </summary>
    private int _messagesReceived;

    public EclipseProService()
    {
        Logger.Info("Initializing Eclipse Pro Orchestrator");
        // Construction fails on a thread without a context, such as a thread-pool thread, because
        // all later event posts depend on it.
        _uiContext = SynchronizationContext.Current ?? throw new InvalidOperationException("UI context is not available");
        // Each event starts with an empty handler that subscribers cannot remove, so raising it
        // never finds a null delegate.
        OnProgressUpdate = delegate { };
        OnProgressMessageUpdate = delegate { };
        OnProgressMessageTypeChanged = delegate { };
        OnVersionChanged = delegate { };
        OnProServerRunningStatusChanged = delegate { };
        OnProAgentRunningStatusChanged = delegate { };
        OnInstallStatusChanged = delegate { };
        OnInstallOutputUpdate = delegate { };
    }

    public event Action<int> OnProgressUpdate;
    public event Action<string> OnProgressMessageUpdate;
    public event Action<ProgressMessageType> OnProgressMessageTypeChanged;
    public event Action OnVersionChanged;
    public event Action<bool> OnProServerRunningStatusChanged;
    public event Action<bool> OnProAgentRunningStatusChanged;
    public event Action<bool> OnInstallStatusChanged;
    public event Action<string> OnInstallOutputUpdate;

    /// <summary>
    /// Set by the install methods and cleared only by the completion methods or
    /// ScriptErrorCallback; while true, new install requests are refused.
    /// </summary>
    public bool IsMidInstall { get; private set; }

    public bool IsInstalled
    {
        get => _isInstalled;
        private set
        {
            // Assigning the current value raises nothing, so repeated polls that find the same
            // state do not flood the UI.
            if (_isInstalled == value) return;
            Logger.Debug($"Setting Eclipse Pro installed status: {value}");
            _isInstalled = value;
            _uiContext.Post(_ => OnInstallStatusChanged?.Invoke(value), null);
        }
    }

    public Version InstalledVersion
    {
        get => _installedVersion;
        private set
        {
            // Version overloads ==, so a new Version with equal components counts as unchanged and
            // raises no event.
            if (_installedVersion == value) return;
            Logger.Debug($"Setting installed version: {value}");
            _installedVersion = value;
            _uiContext.Post(_ => OnVersionChanged?.Invoke(), null);
        }
    }

    public Version InstalledAgentVersion
    {
        get => _installedAgentVersion;
        private set
        {
            // Both version setters raise the same parameterless OnVersionChanged; handlers must
            // read the properties to learn which one changed.
            if (_installedAgentVersion == value) return;
            Logger.Debug($"Setting installed Agent version: {value}");
            _installedAgentVersion = value;
            _uiContext.Post(_ => OnVersionChanged?.Invoke(), null);
        }
    }

    /// <summary>
    /// Expanded from %PROGRAMDATA% on each access; this path is the source of the installed server
    /// version.
    /// </summary>
    public static String InstallLocation => Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\chocolatey\lib\draderex-eclipse-server\tools\DRADEREX.Eclipse.Server.exe");

    public static String AgentInstallLocation => Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\chocolatey\lib\draderex-eclipse-agent\tools\DRADEREX.Eclipse.Agent.exe");

    /// <summary>
    /// ServerLogLocation is also the folder that GetServerIdFromInstallation reads
    /// ServerConfig.json from.
    /// </summary>
    public static String ServerLogLocation => Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\DRADEREX Controls\DRADEREX.Eclipse.Server\");
    public static String AgentLogLocation => Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\DRADEREX Controls\DRADEREX.Eclipse.Agent\");

    /// <summary>
    /// Indicates whether Eclipse Pro is currently running.
    /// </summary>
    public bool IsProServerRunning
    {
        // Reports false while the state is still unknown.
        get => _proServerRunning ?? false;
        private set
        {
            if (_proServerRunning == value) return;
            Logger.Debug($"Setting Eclipse Pro running status: {value}");
            _proServerRunning = value;
            _uiContext.Post(_ => OnProServerRunningStatusChanged?.Invoke(value), null);
        }
    }

    public bool IsProAgentRunning
    {
        get => _proAgentRunning ?? false;
        private set
        {
            if (_proAgentRunning == value) return;
            Logger.Debug($"Setting Eclipse Pro Agent running status: {value}");
            _proAgentRunning = value;
            _uiContext.Post(_ => OnProAgentRunningStatusChanged?.Invoke(value), null);
        }
    }

    /// <summary>
    /// Service names passed to FileSystem.StartService and FileSystem.StopService.
    /// </summary>
    public static String ProServerServiceName => "DRADEREXEclipseProServer";

    public static String ProAgentServiceName => "DRADEREXEclipseProAgent";

    /// <summary>
    /// Forwarded as the last argument to both install scripts; it stays null unless a caller sets
    /// it.
    /// </summary>
    public String ProPackageBranch { get; set; }

    public async Task InstallAsync(Version version)
    {
        if (IsMidInstall)
        {
            SendStatusMessage("Eclipse Pro is already installing");
            Logger.Debug("Already installing latest version");
            return;
        }
        else if (InstalledVersion == version && InstalledAgentVersion == version)
        {
            SendStatusMessage($"Eclipse Pro is already at version {version}");
            Logger.Debug("Already installed latest version");
            return;
        }

        // Set before the lock and the script so a second call arriving during the run hits the
        // guard above.
        IsMidInstall = true;
        SupervisorLock.CreateLock();

        string scriptLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "eclipse-pro-install.ps1");

        // Reset so the progress for this run starts counting from zero.
        _messagesReceived = 0;

        // Install state is finished only inside the callbacks when they see the completion line or
        // an error; this method does not clear IsMidInstall itself.
        await FileSystem.RunAndMonitorPowershell( scriptLocation, ScriptInformationCallback, ScriptErrorCallback, version, ProPackageBranch);
    }

    /// <summary>
    /// Installs or updates the Eclipse Pro Agent only.
    /// </summary>
    /// <param name="version">The target version of Eclipse Pro Agent to install.</param>
    /// <returns>An awaitable <see cref="Task"/>.</returns>
    /// <see cref="InstallAsync"/>
    /// <see cref="LaunchApplication"/>
    public async Task InstallAgentOnlyAsync(Version version)
    {
        // Agent-only path: only the agent version is compared, and a separate script and an
        // 8-message progress scale are used.
        if (IsMidInstall)
        {
            SendStatusMessage("Eclipse Pro is already installing");
            Logger.Debug("Already installing");
            return;
        }
        else if (InstalledAgentVersion == version)
        {
            SendStatusMessage($"Eclipse Pro Agent is already at version {version}");
            Logger.Debug("Agent already at target version");
            return;
        }

        IsMidInstall = true;
        SupervisorLock.CreateLock();

        string scriptLocation = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "eclipse-pro-agent-install.ps1");

        _messagesReceived = 0;

        await FileSystem.RunAndMonitorPowershell(scriptLocation, ScriptAgentInformationCallback, ScriptErrorCallback, version, ProPackageBranch);
    }

    /// <summary>
    /// Worked progress: the 4th line gives 4/8*100 = 50; from the 8th line on the value is held at
    /// 90 until the completion line sends 100.
    /// </summary>
    private Task ScriptAgentInformationCallback(string e)
    {
        Logger.Debug("Monitored agent script progress: " + e);
        _messagesReceived++;
        SendStatusMessage(e);

        _uiContext.Post(_ => OnInstallOutputUpdate?.Invoke(e + Environment.NewLine), null);

        // Exact, case-sensitive match; any other text is counted as progress only.
        if (e == "Installation script complete.")
        {
            // OnProgressUpdate is invoked directly on the callback's thread, not posted to the UI
            // context.
            OnProgressUpdate?.Invoke(100);
            CompleteAgentInstall();
        }
        else
        {
            OnProgressUpdate?.Invoke((int)Math.Min((_messagesReceived / 8.0) * 100.0, 90));
        }

        return Task.CompletedTask;
    }

    private void CompleteAgentInstall()
    {
        // The guard makes completion run once; a repeated completion line, or one after an error
        // cleared the flag, does nothing.
        if (IsMidInstall)
        {
            IsMidInstall = false;
            // The lock is released before versions are re-read from the files.
            SupervisorLock.EnsureUnlocked();
            SetProVersionsByFiles();
            SendStatusMessage($"Eclipse Pro Agent updated successfully");
            _uiContext.Post(_ => OnInstallStatusChanged?.Invoke(true), null);
        }
    }

    /// <summary>
    /// Reports 100 percent and starts the server service before the agent service.
    /// </summary>
    public void LaunchApplication()
    {
        SendStatusMessage("Launching Eclipse Pro Services");
        OnProgressUpdate?.Invoke(100);
        FileSystem.StartService(ProServerServiceName);
        FileSystem.StartService(ProAgentServiceName);
    }

    /// <summary>
    /// StopServices and StartServices only log; they send no status message or progress.
    /// </summary>
    public void StopServices()
    {
        Logger.Info("Stopping Eclipse Pro Services");
        FileSystem.StopService(ProServerServiceName);
        FileSystem.StopService(ProAgentServiceName);
    }
    public void StartServices()
    {
        Logger.Info("Starting Eclipse Pro Services");
        FileSystem.StartService(ProServerServiceName);
        FileSystem.StartService(ProAgentServiceName);
    }

    /// <summary>
    /// Calls <see cref="FileSystem.GetFileVersion(string)"/> to determine the installed versions of the Pro server and agent
    /// <para>The results are stored in <see cref="IsInstalled"/>, <see cref="InstalledVersion"/> and <see cref="InstalledAgentVersion"/></para>
    /// </summary>
    private void SetProVersionsByFiles()
    {
        // A null result for the server file is what marks the product as not installed.
        var foundVersionServer = FileSystem.GetFileVersion(InstallLocation);
        // The agent path comes from the server path by replacing every "server",
        // case-insensitively, with "agent";
        // "...draderex-eclipse-server\tools\DRADEREX.Eclipse.Server.exe" becomes
        // "...draderex-eclipse-agent\tools\DRADEREX.Eclipse.agent.exe".
        var foundVersionAgent = FileSystem.GetFileVersion(InstallLocation.Replace("server", "agent", StringComparison.OrdinalIgnoreCase));
        IsInstalled = foundVersionServer != null;

        // When the server file exists, the agent version is taken even if it is null. The later
        // assignments repeat equal values and so raise nothing.
        if (IsInstalled)
        {
            Logger.Info("Eclipse Pro is installed");
            InstalledVersion = foundVersionServer;
            InstalledAgentVersion = foundVersionAgent;
        }

        // If the server file is missing, InstalledAgentVersion keeps whatever value it had before.
        if (foundVersionServer == null)
        {
            Logger.Info("Eclipse Pro Server is not installed");
            IsInstalled = false;
            InstalledVersion = null;
            return;
        }

        Logger.Info($"File version: {foundVersionServer}");
        IsInstalled = true;
        InstalledVersion = foundVersionServer;
    }

    /// <summary>
    /// Asynchronously monitors whether Eclipse Pro (Service/Worker) is currently running.
    /// </summary>
    /// <param name="token"></param>
    /// <returns>A <see cref="Task"/> that completes when monitoring has finished.</returns>
    private async Task MonitorForProcessesRunningAsync(CancellationToken token)
    {
        // Delays cycle as 2, 3, ... 10 seconds, then 1 second, then 2 again, since the increment
        // happens before each wait.
        int sleepTime = 1000;

        while (!token.IsCancellationRequested)
        {
            // Both checks catch every exception themselves, so WhenAll does not fault and the loop
            // keeps polling.
            await Task.WhenAll( //Execute the request to fetch the pro version asynchronously
                SetProVersionAndRunningStatus(),
                SetAgentVersionAndRunningStatus()
            );

            if(sleepTime < 10000)
            {
                sleepTime += 1000;
            }
            else
            {
                sleepTime = 1000;
            }

            // ContinueWith absorbs the cancellation of Delay, so the loop ends through its
            // condition and the task completes normally instead of as cancelled.
            await Task.Delay(
                sleepTime, 
                token)
                .ContinueWith(_ => { });
        }
    }

    /// <summary>
    /// Requests the systemInfo endpoint of the local Eclipse Pro Server and updates the installed version and running status.
    /// <para>Falls back to the installed files when the endpoint does not answer successfully.</para>
    /// </summary>
    private async Task SetProVersionAndRunningStatus()
    {
        try
        {
            string url = "http://localhost:8080/api/systemInfo/";
            // A new client with a 5-second timeout is made per poll; a timeout surfaces as
            // TaskCanceledException.
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

            using var response = await client.GetAsync(url);

            // Do not throw exception - endpoint unavailability is expected when not running
            if (!response.IsSuccessStatusCode)
            {
                // A non-success answer re-reads the file versions, so an install or uninstall is
                // noticed while the server is down.
                SetProVersionsByFiles();
                IsProServerRunning = false;
                return;
            }

            string responseBody = await response.Content.ReadAsStringAsync();

            using JsonDocument json = JsonDocument.Parse(responseBody);

            JsonElement root = json.RootElement;
            // GetProperty throws KeyNotFoundException when "version" is missing; that lands in the
            // general catch and is logged as unexpected.
            string version = root.GetProperty("version").GetString();

            // Detect transition to not running
            if (string.IsNullOrEmpty(version) && IsProServerRunning)
            {
                Logger.Debug("Eclipse Pro is no longer running");
                IsProServerRunning = false;
            }

            // Compared as strings: a stored 4.0.0 prints "4.0.0" and matches a reply of "4.0.0",
            // so nothing is raised. Text that Version cannot parse throws here and reaches the
            // general catch.
            if (InstalledVersion?.ToString() != version && !string.IsNullOrEmpty(version))
            {
                Logger.Debug($"Eclipse Pro version changed from {InstalledVersion} to {version}");
                InstalledVersion = new Version(version);
            }


            // Detect transition to running
            if (!string.IsNullOrEmpty(version))
            {
                // Running is reported only for a non-empty version.
                IsProServerRunning = true;
            }
        }
        catch (HttpRequestException)
        {
            IsProServerRunning = false;
        }
        catch (TaskCanceledException)
        {
            IsProServerRunning = false;
        }
        catch (JsonException jx)
        {
            // Only parse errors and unexpected errors are logged at error level.
            Logger.Error(jx, "Failed to parse Eclipse Pro Server response");
            IsProServerRunning = false;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Unexpected error checking Eclipse Pro Server status");
            IsProServerRunning = false;
        }

    }

    /// <summary>
    /// The agent endpoint returns the version as the whole response body, not JSON, and a failed
    /// answer does not fall back to the files.
    /// </summary>
    private async Task SetAgentVersionAndRunningStatus()
    {
        try
        {
            string url = "http://localhost:8081/api/system/version";
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

            using var response = await client.GetAsync(url);

            if (!response.IsSuccessStatusCode)
            {
                IsProAgentRunning = false;
                return;
            }

            string version = await response.Content.ReadAsStringAsync();


            if (InstalledAgentVersion?.ToString() != version && !string.IsNullOrEmpty(version))
            {
                // A body that is not version text makes the Version constructor throw
                // FormatException. The general catch then logs it and marks the agent not running.
                InstalledAgentVersion = new Version(version);
            }
            
            if(string.IsNullOrEmpty(version) && IsProAgentRunning)
            {
                IsProAgentRunning = false; // No agent version means agent is not running
            }

            if (!string.IsNullOrEmpty(version))
            {
                IsProAgentRunning = true;
            }

        }
        catch (HttpRequestException hx)
        {
            Logger.Debug("Eclipse Pro Agent HTTP check failed: " + hx.Message);
            IsProAgentRunning = false;
        }
        catch (TaskCanceledException)
        {
            Logger.Debug("Eclipse Pro Agent HTTP check timed out");
            IsProAgentRunning = false;
        }
        catch (Exception ex)
        {
            Logger.Error(ex, "Unexpected error checking Eclipse Pro Agent status");
            IsProAgentRunning = false;
        }
    }

    /// <summary>
    /// Same steps as CompleteAgentInstall, with the full-install success message.
    /// </summary>
    private void CompleteFullInstall()
    {
        if (IsMidInstall)
        {
            IsMidInstall = false;
            SupervisorLock.EnsureUnlocked();
            SetProVersionsByFiles();
            SendStatusMessage($"Eclipse Pro installed successfully");
            _uiContext.Post(_ => OnInstallStatusChanged?.Invoke(true), null);
        }
    }

    #region Status messages

    /// <summary>
    /// Sends a message to the UI with the <see cref="ProgressMessageType.Info"/> message type.
    /// </summary>
    /// <param name="message">The message to display to the user.</param>
    private void SendStatusMessage(string message)
    {
        // The type is posted before the text, so a UI that styles a message by the current type
        // can show it correctly when the context runs posts in order.
        _uiContext.Post(
            _ => OnProgressMessageTypeChanged?.Invoke(ProgressMessageType.Info),
            null);

        _uiContext.Post(
            _ => OnProgressMessageUpdate?.Invoke(message),
            null);
    }

    /// <summary>
    /// Sends a message to the UI with the <see cref="ProgressMessageType.Error"/> message type.
    /// </summary>
    /// <param name="message">The message to display to the user.</param>
    private void SendStatusError(string message)
    {
        _uiContext.Post(
            _ => OnProgressMessageTypeChanged?.Invoke(ProgressMessageType.Error),
            null);

        _uiContext.Post(
            _ => OnProgressMessageUpdate?.Invoke(message),
            null);
    }
    #endregion

    #region Script callbacks

    /// <summary>
    /// Callback function to handle error messages during script execution.
    /// Logs the message and sends it to the status display.
    /// </summary>
    /// <param name="e">The error message to output.</param>
    /// <returns>A task.</returns>
    private Task ScriptErrorCallback(string e)
    {
        Logger.Debug("Monitored script error: " + e);
        // Any error line ends the install state even if the script goes on; versions are not
        // re-read here.
        SendStatusError(e);

        // Clearing the flag lets a new install start, and it makes a later completion line a
        // no-op.
        if (IsMidInstall)
        {
            SupervisorLock.EnsureUnlocked();
            IsMidInstall = false;
        }

        // The "ERROR: " prefix marks the line in the raw output stream; the status text above
        // carries the plain message.
        _uiContext.Post(_ => OnInstallOutputUpdate?.Invoke("ERROR: " + e + Environment.NewLine), null);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Local function to handle information messages during script execution.
    /// Updates the current progress text and invokes the progress messages handler.
    /// </summary>
    private Task ScriptInformationCallback(string e)
    {

        // Full installs use a 12-message scale: the 6th line gives 50, the 11th gives 91.67, which
        // is capped to 90.
        Logger.Debug("Monitored script progress: " + e);
        _messagesReceived++;
        SendStatusMessage(e);

        _uiContext.Post(_ => OnInstallOutputUpdate?.Invoke(e + Environment.NewLine), null);

        if (e == "Installation script complete.")
        {
            OnProgressUpdate?.Invoke(100);
            CompleteFullInstall();
        }
        else
        {
            OnProgressUpdate?.Invoke((int)Math.Min((_messagesReceived / 12.0) * 100.0, 90));
        }

        return Task.CompletedTask;
    }
    #endregion

    /// <summary>
    /// Starts the Eclipse Service Orchestrator, which manages the lifecycle of the Eclipse service
    /// by asynchronously monitoring for process changes and dispatching service state updates.
    /// </summary>
    /// <param name="token">A cancellation token used to signal when monitoring should stop.</param>
    public Task Start(CancellationToken token)
    {
        // Reads versions from the files first, so the properties have values before the first HTTP
        // poll; the returned task runs until the token is cancelled.
        Logger.Info("Initializing Eclipse Pro Orchestrator");

        //Initial check for Eclipse Pro installation. 
        SetProVersionsByFiles();

        return MonitorForProcessesRunningAsync(token);
    }

    /// <summary>
    /// Gets the server id from the installation. 
    /// </summary>
    /// <remarks>This should not be used by consumers of the library at this time.
    /// It is intended to be used only by DRADEREX resources.</remarks>
    /// <exception cref="Exception">Thrown when Eclipse Pro is not installed.</exception>
    public async Task<ServerConfig> GetServerIdFromInstallation()
    {
        // IsInstalled depends on Start or a poll having run; before that it is false and this
        // throws. File.OpenRead throws if ServerConfig.json is missing.
        if (IsInstalled == false) throw new Exception("Pro must be installed to called this method");

        string serverConfigPath = Path.Combine(ServerLogLocation, "ServerConfig.json");
        using var stream = File.OpenRead(serverConfigPath);
        return await JsonSerializer.DeserializeAsync<ServerConfig>(stream);
    }

    public event Action<Version> OnBranchVersionDetected;

    /// <summary>
    /// Searches Chocolatey for packages matching the given branch name
    /// and returns the latest semantic version encountered.
    /// </summary>
    /// <param name="branchName">The branch name</param>
    /// <returns>A task which contains the newest <see cref="Version"/> if found; otherwise <c>null</c>.</returns>
    public async Task<Version> QueryBranchVersionAsync(string branchName)
    {
        // Null or whitespace returns null without starting a process.
        if (string.IsNullOrWhiteSpace(branchName))
            return null;

        // Task.Run keeps the blocking process reads off the caller's thread.
        return await Task.Run(() =>
        {
            try
            {
                Logger.Info($"Querying Chocolatey for branch '{branchName}'");

                // Searches every version of the agent package, prereleases included; the branch
                // filter is applied to the output text afterwards.
                var psi = new ProcessStartInfo
                {
                    FileName = "choco",
                    Arguments = "search --all --pre --by-id-only draderex-eclipse-agent",
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using var process = Process.Start(psi);

                if (process == null)
                {
                    Logger.Warn("Failed to start choco process");
                    return null;
                }

                // Standard output is read to the end before WaitForExit, so the wait does not
                // block on a full output buffer.
                string output = process.StandardOutput.ReadToEnd();

                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    Logger.Warn($"Choco search failed with exit code {process.ExitCode}");
                    return null;
                }

                // Example line: draderex-agent-pro-dev 4.0.0-dev-pr-4.0.0-dev-5418
                var packageLines = output
                    .Split('\n')
                    .Where(line => line.Contains(branchName))
                    .Select(line => line.Trim())
                    .Where(line => !string.IsNullOrEmpty(line))
                    .ToList();

                if (!packageLines.Any())
                {
                    Logger.Info($"No packages found for branch '{branchName}'");
                    return null;
                }

                // The version token is the second whitespace-separated field and must itself
                // contain branchName. Only the part before the first '-' is parsed; for example,
                // "4.0.0-dev-pr-4.0.0-dev-5418" gives 4.0.0.
                var versions = packageLines
                    .Select(line =>
                    {
                        var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                        return parts.Length >= 2 ? parts[1] : null;
                    })
                    .Where(v => v != null && v.Contains(branchName))
                    .Select(v =>
                    {
                        // Extract semantic version prefix (e.g. 4.0.0 from 4.0.0-dev-pr-...)
                        var baseVersion = v.Split('-')[0];
                        return Version.TryParse(baseVersion, out var parsed) ? parsed : null;
                    })
                    .Where(v => v != null)
                    .OrderByDescending(v => v)
                    .ToList();

                if (!versions.Any())
                {
                    Logger.Info($"No valid versions found for branch '{branchName}'");
                    return null;
                }

                var latest = versions.First();
                Logger.Info($"Found latest version for branch '{branchName}': {latest}");
                return latest;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, $"Error querying branch version for '{branchName}'");
                return null;
            }
        });
    }
}
