/*
 * Turns UI commands into calls on the Pro, RavenDB, classic and version services, and mirrors
 * every result into the shared state object that the UI reads. The constructor subscribes to the
 * Pro and RavenDB service events, so progress, status text, output and running flags reach that
 * state as they change, and then seeds the state with one snapshot. The install and agent-update
 * commands stop services, run their updates on a worker task, restart services in finally blocks
 * and then take a fresh snapshot; workloads flagged as supervisor-managed are skipped. The start,
 * stop and diagnostics commands catch their exceptions and report them through the status message.
 * Each diagnostics command writes an inline PowerShell script to a temp file, runs it and streams
 * its lines into the install output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Utility;
using static DRADEREX.Eclipse.Toolbox.Utility.Enums;

namespace DRADEREX.Eclipse.Toolbox.Commands
{
    /// <summary>
    /// Keeps no view state of its own besides the injected services; everything the UI displays is
    /// read from and written to _state, by both the command methods and the event handlers attached
    /// in the constructor.
    /// </summary>
    public class EclipseProCommands : IEclipseProCommands
    {
        /// <summary>
        /// Static, so every instance shares one logger tagged with this type.
        /// </summary>
        private static readonly IToolboxLogger Logger = new Logger(typeof(EclipseProCommands));
        /// <summary>
        /// These service references are assigned once in the constructor and never replaced, so the
        /// event handlers attached there stay bound to the same instances for the life of this
        /// object.
        /// </summary>
        private readonly EclipseProService _proService;
        private readonly RavenDbService _ravenService;
        private readonly EclipseClassicService _classicService;
        private readonly VersionService _versionService;
        private readonly IEclipseProState _state;
        
        /// <summary>
        /// Handlers are attached before the first snapshot is taken. After construction, any value
        /// an event delivers overwrites the matching snapshot field until the next full refresh.
        /// </summary>
        public EclipseProCommands(
            EclipseProService proService, 
            RavenDbService ravenService, 
            EclipseClassicService classicService, 
            VersionService versionService,
            IEclipseProState state)
        {
            _proService = proService;
            _ravenService = ravenService;
            _classicService = classicService;
            _versionService = versionService;
            _state = state;
            
            // The Pro and RavenDB services write to the same StatusMessageType, StatusMessage,
            // InstallProgress and InstallOutput fields, so the service that raised the latest
            // event decides what the UI shows.
            _proService.OnProgressMessageTypeChanged += type =>
            {
                _state.StatusMessageType = type;
            };
            
            _proService.OnProgressMessageUpdate += message =>
            {
                _state.StatusMessage = message;
            };
            
            _proService.OnProgressUpdate += progress =>
            {
                _state.InstallProgress = progress;
            };
            
            // A version change does not update a single field; it re-reads every service, which
            // also refreshes the supervisor flags and the available versions.
            _proService.OnVersionChanged += UpdateVersionsFromServices;
            _proService.OnProServerRunningStatusChanged += running =>
            {
                _state.IsProServerRunning = running;
            };
            
            _proService.OnProAgentRunningStatusChanged += running =>
            {
                _state.IsProAgentRunning = running;
            };
            
            // One install flag from the Pro service sets both the server and the agent installed
            // flags. This matches UpdateStateFromServices, which reads the same IsInstalled value
            // for both.
            _proService.OnInstallStatusChanged += installed =>
            {
                _state.IsProServerInstalled = installed;
                _state.IsProAgentInstalled = installed;
            };
            
            // Output is appended, not replaced. Commands clear InstallOutput before they start, so
            // each run shows only its own text plus whatever events arrive during it.
            _proService.OnInstallOutputUpdate += output =>
            {
                _state.InstallOutput += output;
            };
            
            // The RavenDB handlers mirror the Pro ones but use one running flag and one installed
            // flag, because there is a single RavenDB service.
            _ravenService.OnRunningStatusChanged += running =>
            {
                _state.IsRavenDbRunning = running;
            };
            
            _ravenService.OnVersionChanged += UpdateVersionsFromServices;
            _ravenService.OnInstallStatusChanged += installed =>
            {
                _state.IsRavenDbInstalled = installed;
            };
            
            _ravenService.OnProgressUpdate += progress =>
            {
                _state.InstallProgress = progress;
            };
            
            _ravenService.OnProgressMessageUpdate += message =>
            {
                _state.StatusMessage = message;
            };
            
            _ravenService.OnProgressMessageTypeChanged += type =>
            {
                _state.StatusMessageType = type;
            };
            
            _ravenService.OnInstallOutputUpdate += output =>
            {
                _state.InstallOutput += output;
            };
            
            // Seeds the state once, so the UI has values before any service raises an event.
            UpdateStateFromServices();
        }
        
        /// <summary>
        /// Copies a full snapshot from all four services and the workload configuration into the
        /// state. Available versions are written only when the version service holds one, so a null
        /// entry keeps the previously shown available version instead of clearing it.
        /// </summary>
        private void UpdateStateFromServices()
        {
            _state.IsProServerInstalled = _proService.IsInstalled;
            _state.IsProAgentInstalled = _proService.IsInstalled;
            _state.ProServerInstalledVersion = _proService.InstalledVersion;
            _state.ProAgentInstalledVersion = _proService.InstalledAgentVersion;
            _state.IsProServerRunning = _proService.IsProServerRunning;
            _state.IsProAgentRunning = _proService.IsProAgentRunning;
            
            _state.IsRavenDbInstalled = _ravenService.IsInstalled;
            _state.RavenDbInstalledVersion = _ravenService.InstalledVersion;
            _state.IsRavenDbRunning = _ravenService.IsRunning;
            
            _state.IsClassicInstalled = _classicService.IsInstalled;
            
            // Check for supervisor-managed workloads
            var workloadConfigReader = new WorkloadConfigReader();
            // A new reader is created on every refresh, so the three supervisor flags reflect the
            // configuration as it stands at each call, not as it was at startup.
            _state.IsServerSupervisorManaged = workloadConfigReader.IsServerSupervisorManaged();
            _state.IsAgentSupervisorManaged = workloadConfigReader.IsAgentSupervisorManaged();
            _state.IsRavenDbSupervisorManaged = workloadConfigReader.IsRavenDbSupervisorManaged();
            
            // Example: if the version service has fetched a server entry but not yet a RavenDB
            // entry, only ProServerAvailableVersion changes here and RavenDbAvailableVersion keeps
            // its old value.
            if (_versionService.EclipseProServerVersion != null)
            {
                _state.ProServerAvailableVersion = _versionService.EclipseProServerVersion.Version;
            }
            
            if (_versionService.EclipseProAgentVersion != null)
            {
                _state.ProAgentAvailableVersion = _versionService.EclipseProAgentVersion.Version;
            }
            
            if (_versionService.RavenDbVersion != null)
            {
                _state.RavenDbAvailableVersion = _versionService.RavenDbVersion.Version;
            }
        }
        
        /// <summary>
        /// Has the parameterless shape that the services' OnVersionChanged events need, and
        /// performs the same full refresh.
        /// </summary>
        private void UpdateVersionsFromServices()
        {
            UpdateStateFromServices();
        }
        
        /// <summary>
        /// Updates RavenDB, ensures the Eclipse database exists and then updates the Pro server,
        /// with services stopped around the work. It returns false only when a target version is
        /// missing or an exception escapes. A return inside the worker lambda ends only the lambda,
        /// and the method still refreshes state and returns true, so on those paths the status
        /// message is what carries the outcome.
        /// </summary>
        public async Task<bool> InstallAllowedVersionAsync()
        {
            Logger.Info("Installing latest Eclipse Pro version");
            
            // If all workloads are supervisor-managed, skip Chocolatey updates
            if (_state.IsServerSupervisorManaged && _state.IsRavenDbSupervisorManaged)
            {
                // Only the server and RavenDB flags decide this shortcut; the agent's supervisor
                // flag plays no part in this method.
                Logger.Info("All workloads are managed by the supervisor — skipping Chocolatey updates");
                _state.StatusMessageType = ProgressMessageType.Info;
                _state.StatusMessage = "Server and RavenDB updates are managed by the Eclipse Supervisor.";
                return true;
            }
            
            // Cleared outside the try, before any work, so the output pane starts empty for this
            // run; the version-check return below leaves it empty.
            _state.InstallOutput = string.Empty;
            
            try
            {
                // Set inside the try so the finally clears it on every exit, including the early
                // false return right below.
                _state.IsInstalling = true;
                _state.StatusMessage = string.Empty;
                
                // Returns before any service is stopped when the portal sent no version for a
                // product that this install updates.
                if ((_versionService.RavenDbVersion == null && !_state.IsRavenDbSupervisorManaged)
                    || (_versionService.EclipseProServerVersion == null && !_state.IsServerSupervisorManaged))
                {
                    // At this point nothing has been stopped and no worker has started, so the
                    // early return needs no cleanup beyond the finally.
                    _state.StatusMessageType = ProgressMessageType.Error;
                    _state.StatusMessage = "Cannot determine target version for Eclipse Pro install";
                    return false;
                }
                
                // The stop, update and start sequence runs on a thread-pool task. Awaiting it lets
                // an exception from inside reach the catch below, but only after the inner finally
                // has started the services again.
                await Task.Run(async () =>
                {
                    Logger.Debug("Attempting to stop services");
        
                    // Services are stopped only when the server is recorded as installed. On a
                    // first install nothing is stopped, yet StartServices in the finally still
                    // runs.
                    if(_state.IsProServerInstalled)
                    {
                        _proService.StopServices();
                    }
        
                    try
                    {
                        // Load RavenDB license from resources folder
                        try
                        {
                            // The license file is looked up in a resources folder under the
                            // application's base directory, not under the current working
                            // directory.
                            var licensePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "resources", "RavenStarterLicense.json");
                            if (File.Exists(licensePath))
                            {
                                var licenseContent = await File.ReadAllTextAsync(licensePath);
                                // Any failure to read or apply the license is logged and swallowed
                                // by the surrounding catch, so a missing or unreadable license
                                // never blocks the update.
                                _ravenService.SetLicense(licenseContent);
                            
                                Logger.Debug("RavenDB license loaded from resources");
                            }
                            else
                            {
                                Logger.Warn($"RavenDB license file not found at {licensePath}");
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex, "Failed to load RavenDB license");
                        }
        
                        // Skip RavenDB update if supervisor-managed
                        if (_state.IsRavenDbSupervisorManaged)
                        {
                            Logger.Info("RavenDB is managed by the supervisor — skipping Chocolatey update");
                            _state.StatusMessage = "RavenDB updates are managed by the Eclipse Supervisor. Skipping...";
                        }
                        else
                        {
                            _state.StatusMessage = "Attempting to update RavenDb...";
                        
                            // The earlier guard returned unless RavenDbVersion was non-null or
                            // RavenDB is supervisor-managed, so on this branch the dereference has
                            // a value. A false result abandons the run.
                            if (!await _ravenService.InstallOrUpdateIfNecessaryAsync(_versionService.RavenDbVersion.Version))
                            {
                                Logger.Debug("RavenDb update was not successful");
                                // Returning here skips port validation, database creation and the
                                // Pro install; the finally still starts the Pro services.
                                return;
                            }
        
                            Logger.Debug("RavenDb update was successful");
                        }
        
                        // Validation runs whether or not RavenDB was updated here, so the Pro
                        // install goes ahead only when RavenDB answers on its port,
                        // supervisor-managed or not.
                        _state.StatusMessage = "Validating Raven Installation";
                    
                        // On failure the status names the port the service reports, and the run
                        // stops before touching the database or the Pro server.
                        if (!await _ravenService.ValidatePortAsync())
                        {
                            _state.StatusMessageType = ProgressMessageType.Error;
                            _state.StatusMessage = $"RavenDb is not running on port {_ravenService.Port}";
                            return;
                        }
                    
                        // The database is created only when it is absent. A failed creation stops
                        // the run before the Pro install, and the status asks for manual creation.
                        if (!await _ravenService.CheckIfEclipseDatabaseExistsAsync())
                        {
                            _state.StatusMessageType = ProgressMessageType.Info;
                            _state.StatusMessage = "RavenDb does not have the Eclipse database. Creating...";
                        
                            if (!await _ravenService.CreateEclipseDatabaseAsync())
                            {
                                _state.StatusMessageType = ProgressMessageType.Error;
                                _state.StatusMessage = "Could not create the Eclipse database. Do it manually, and restart Toolbox.";
                                return;
                            }
                        }
                    
                        // Skip Pro Server install if supervisor-managed
                        if (_state.IsServerSupervisorManaged)
                        {
                            Logger.Info("Eclipse Pro Server is managed by the supervisor — skipping Chocolatey update");
                            _state.StatusMessage = "Pro Server updates are managed by the Eclipse Supervisor. Skipping...";
                        }
                        else
                        {
                            _state.StatusMessage = "Attempting to update Eclipse Pro";
                        
                            Logger.Debug("RavenDb is installed, running at the correct port, and has the Eclipse database");
                        
                            // The earlier guard ensures EclipseProServerVersion is non-null when
                            // the server is not supervisor-managed. Only an exception from
                            // InstallAsync signals failure here; its outcome otherwise reaches the
                            // UI through the progress events.
                            await _proService.InstallAsync(_versionService.EclipseProServerVersion.Version);
                        }
                    }
                    finally
                    {
                        // Services are started on every path, after an early stop or a failure too,
                        // and even when the server install was skipped for the supervisor. This
                        // restarts what was stopped at the beginning.
                        _proService.StartServices();
                    }
                });
                
                // Runs after the worker finishes, whether it completed or returned early, so
                // installed versions and running flags reflect the real outcome.
                UpdateStateFromServices();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                _state.StatusMessageType = ProgressMessageType.Error;
                // Nested exception messages are combined into the one status line the user sees.
                _state.StatusMessage = Helpers.CombineAllExceptionMessages(e);
                return false;
            }
            finally
            {
                // Clears the busy flag on success, on an early version-check return and on an
                // exception alike.
                _state.IsInstalling = false;
            }
        }
        
        /// <summary>
        /// Updates only the agent, either to the installed server's version or to the latest
        /// offered agent version. Only the agent service is stopped and restarted, and a
        /// supervisor-managed agent is left alone with a true result.
        /// </summary>
        public async Task<bool> UpdateProAgentAsync()
        {
            Logger.Info("Updating Eclipse Pro Agent only");
            
            // If agent is supervisor-managed, skip Chocolatey updates
            if (_state.IsAgentSupervisorManaged)
            {
                Logger.Info("Eclipse Pro Agent is managed by the supervisor — skipping Chocolatey update");
                _state.StatusMessageType = ProgressMessageType.Info;
                _state.StatusMessage = "Pro Agent updates are managed by the Eclipse Supervisor.";
                return true;
            }
            
            // Cleared before the try, as in the full install, so this run's output starts empty.
            _state.InstallOutput = string.Empty;
            
            try
            {
                // Inside the try so the finally clears it even when no target version can be
                // chosen.
                _state.IsInstalling = true;
                _state.StatusMessage = string.Empty;
                
                // Determine target version
                Version targetVersion;
                // A reported mismatch pins the agent to the installed server version instead of
                // the newest offer. For example, with server 5.2 installed and agent 5.3 offered,
                // a mismatch installs 5.2; without a mismatch it installs 5.3.
                if (_state.HasAgentVersionMismatch && _state.ProServerInstalledVersion != null)
                {
                    // Version mismatch - install server's version
                    targetVersion = _state.ProServerInstalledVersion;
                    Logger.Info($"Version mismatch detected. Updating agent to match server version: {targetVersion}");
                }
                else if (_versionService.EclipseProAgentVersion?.Version != null)
                {
                    // No mismatch - install latest version
                    targetVersion = _versionService.EclipseProAgentVersion.Version;
                    Logger.Info($"Updating agent to latest available version: {targetVersion}");
                }
                else
                {
                    // Neither source gives a version, so the method fails before stopping
                    // anything.
                    _state.StatusMessageType = ProgressMessageType.Error;
                    _state.StatusMessage = "Cannot determine target version for agent update";
                    return false;
                }
                
                // Stop, install and start run on a thread-pool task; awaiting it carries any
                // install exception to the catch below.
                await Task.Run(async () =>
                {
                    // Stop agent service
                    Logger.Debug("Stopping Pro Agent service");
                    _state.StatusMessage = "Stopping Eclipse Pro Agent...";
                    // Stops the agent by its service name directly, instead of calling
                    // StopServices, so the server and RavenDB keep running during the agent
                    // update.
                    Utility.FileSystem.StopService(EclipseProService.ProAgentServiceName);
                    
                    _state.StatusMessage = "Updating Eclipse Pro Agent...";
                    
                    // When the install throws, the finally starts the agent again first, and the
                    // exception then reaches the outer catch and becomes the status message.
                    try
                    {
                        // Install agent only
                        await _proService.InstallAgentOnlyAsync(targetVersion);
                    }
                    finally
                    {
                        // Start agent service, also when the install failed
                        Utility.FileSystem.StartService(EclipseProService.ProAgentServiceName);
                    }
                });
                
                // The refresh picks up the agent's new installed version and running state.
                UpdateStateFromServices();
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e);
                _state.StatusMessageType = ProgressMessageType.Error;
                _state.StatusMessage = Helpers.CombineAllExceptionMessages(e);
                return false;
            }
            finally
            {
                _state.IsInstalling = false;
            }
        }
        
        /// <summary>
        /// Starts a service by name, waits one second and then sets the matching running flag to
        /// true without querying the service. A name matching none of the three known services is
        /// still started, but no flag changes. A later service event or refresh can overwrite the
        /// flag.
        /// </summary>
        public async Task<bool> StartServiceAsync(string serviceName)
        {
            try
            {
                Utility.FileSystem.StartService(serviceName);
                // The fixed one-second pause is the only wait between the start call and the flag
                // update.
                await Task.Delay(1000);
                
                // Update running status
                if (serviceName == EclipseProService.ProServerServiceName)
                {
                    _state.IsProServerRunning = true;
                }
                else if (serviceName == EclipseProService.ProAgentServiceName)
                {
                    _state.IsProAgentRunning = true;
                }
                else if (serviceName == RavenDbService.ServiceName)
                {
                    _state.IsRavenDbRunning = true;
                }
                
                return true;
            }
            catch (Exception e)
            {
                // Any exception from the start call or the delay is reported in the status line
                // with the service name, and the method returns false without rethrowing.
                Logger.Error(e, $"Failed to start service {serviceName}");
                _state.StatusMessageType = ProgressMessageType.Error;
                _state.StatusMessage = $"Failed to start {serviceName}: {e.Message}";
                return false;
            }
        }
        
        /// <summary>
        /// Mirror of StartServiceAsync: stops the service, waits one second and sets the matching
        /// running flag to false without checking the service state. Unknown names are stopped but
        /// change no flag.
        /// </summary>
        public async Task<bool> StopServiceAsync(string serviceName)
        {
            try
            {
                Utility.FileSystem.StopService(serviceName);
                await Task.Delay(1000);
                
                // Update running status
                if (serviceName == EclipseProService.ProServerServiceName)
                {
                    _state.IsProServerRunning = false;
                }
                else if (serviceName == EclipseProService.ProAgentServiceName)
                {
                    _state.IsProAgentRunning = false;
                }
                else if (serviceName == RavenDbService.ServiceName)
                {
                    _state.IsRavenDbRunning = false;
                }
                
                return true;
            }
            catch (Exception e)
            {
                // Failures become an error status naming the service and return false.
                Logger.Error(e, $"Failed to stop service {serviceName}");
                _state.StatusMessageType = ProgressMessageType.Error;
                _state.StatusMessage = $"Failed to stop {serviceName}: {e.Message}";
                return false;
            }
        }
        
        /// <summary>
        /// Maps a context-menu name to a local address and opens it. "RavenDB" is accepted as an
        /// alias for the RavenDB button here only. Any other name sets an error status instead of
        /// opening anything.
        /// </summary>
        public void OpenApplication(string contextMenuName)
        {
            string url = contextMenuName switch
            {
                "btnAgentContext" => "http://localhost:8081",
                "btnServerContext" => "http://localhost:8080",
                "btnRavenContext" or "RavenDB" => "http://localhost:58085",
                _ => string.Empty
            };
            
            // The switch yields an empty string for unknown names, which is the signal used here.
            if (string.IsNullOrEmpty(url))
            {
                Logger.Warn($"Unknown context menu item: {contextMenuName}");
                _state.StatusMessageType = ProgressMessageType.Error;
                _state.StatusMessage = "Unknown context menu item";
                return;
            }
            
            Helpers.OpenUrl(url);
        }
        
        /// <summary>
        /// Maps a context-menu name to a log folder and opens it. Unknown names, including the
        /// "RavenDB" alias that OpenApplication accepts, do nothing and set no status.
        /// </summary>
        public void OpenLogs(string contextMenuName)
        {
            string logPath = contextMenuName switch
            {
                "btnAgentContext" => EclipseProService.AgentLogLocation,
                "btnServerContext" => EclipseProService.ServerLogLocation,
                "btnRavenContext" => RavenDbService.LogLocation,
                _ => string.Empty
            };
            
            if (!string.IsNullOrEmpty(logPath))
            {
                Utility.FileSystem.OpenFolder(logPath);
            }
        }
        
        /// <summary>
        /// Opens the folder that contains the configured install path, not the path itself. Unknown
        /// names do nothing.
        /// </summary>
        public void OpenInstallFolder(string contextMenuName)
        {
            string installPath = contextMenuName switch
            {
                "btnAgentContext" => EclipseProService.AgentInstallLocation,
                "btnServerContext" => EclipseProService.InstallLocation,
                "btnRavenContext" => RavenDbService.InstallLocation,
                _ => string.Empty
            };
            
            if (!string.IsNullOrEmpty(installPath))
            {
                // Cuts at the last slash or backslash, so "C:\Apps\Tool\app.exe" opens
                // "C:\Apps\Tool", and a trailing separator as in "C:\Apps\Tool\" also yields
                // "C:\Apps\Tool". A path with no separator makes LastIndexOfAny return -1, and
                // Substring then throws ArgumentOutOfRangeException.
                installPath = installPath.Substring(0, installPath.LastIndexOfAny(new[] { '\\', '/' }));
                Utility.FileSystem.OpenFolder(installPath);
            }
        }
        
        /// <summary>
        /// Returns the release-notes link of the available server version when the server is
        /// installed and version data exists; otherwise it returns the product page.
        /// </summary>
        public string GetReleaseNotesUrl()
        {
            if (!_state.IsProServerInstalled || _versionService.EclipseProServerVersion == null)
            {
                return "https://www.product-vendor.example/product/eclipsepro/";
            }
            
            return _versionService.EclipseProServerVersion.ReleaseNotesUrl;
        }
        
        /// <summary>
        /// Picks one of three outcomes: inline release notes in a modal dialog when the server is
        /// installed and the version entry has text; otherwise that entry's notes link; otherwise
        /// the product page.
        /// </summary>
        public void ShowReleaseNotes()
        {
            if (_state.IsProServerInstalled && _versionService.EclipseProServerVersion != null)
            {
                if (!string.IsNullOrEmpty(_versionService.EclipseProServerVersion.ReleaseNotes))
                {
                    // using disposes the dialog once ShowDialog returns, that is, after the user
                    // closes it.
                    using var form = new ReleaseNotesForm(
                        $"Eclipse Pro Server {_versionService.EclipseProServerVersion.Version} Release Notes",
                        _versionService.EclipseProServerVersion.ReleaseNotes);
                    form.ShowDialog();
                    return;
                }
                
                Helpers.OpenUrl(_versionService.EclipseProServerVersion.ReleaseNotesUrl);
                return;
            }
            
            Helpers.OpenUrl("https://www.product-vendor.example/product/eclipsepro/");
        }
        
        /// <summary>
        /// Runs a PowerShell health check for the Pro server and agent and streams its lines into
        /// the install output. Progress is simulated: each output line adds 10 up to a cap of 90,
        /// and completion sets 100. With three lines the bar shows 10, 20, 30 and then 100; from
        /// nine lines on it stays at 90 until the end.
        /// </summary>
        public async Task RunDiagnosticsAsync()
        {
            try
            {
                _state.IsInstalling = true;
                _state.InstallProgress = 0;
                _state.StatusMessage = "Running diagnostics...";
                // Replaces, rather than appends to, the previous output, so earlier install text
                // is cleared.
                _state.InstallOutput = "=== Eclipse Pro Server Diagnostics ===\n";
                _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] Starting diagnostics...\n\n";
                
                // Verbatim string, so each doubled quote becomes one double quote in the script.
                // The script probes the server health endpoint, then the agent version endpoint,
                // then lists every service whose name starts with DRADEREXEclipse; each probe has
                // its own try/catch, so one failing does not stop the rest.
                var diagnosticScript = @"
Write-Information 'Checking Eclipse Pro Server health endpoint...'
Write-Information ''

try {
    $response = Invoke-WebRequest -Uri 'http://localhost:8080/health' -UseBasicParsing
    Write-Information ""Status Code: $($response.StatusCode)""
    Write-Information ""Status Description: $($response.StatusDescription)""
    Write-Information ''
    Write-Information 'Response Headers:'
    $response.Headers.GetEnumerator() | ForEach-Object {
        Write-Information ""  $($_.Key): $($_.Value)""
    }
    Write-Information ''
    Write-Information 'Response Content:'
    Write-Information $response.Content
}
catch {
    Write-Information ""ERROR: Failed to connect to Eclipse Pro Server""
    Write-Information ""Error Details: $_""
}

Write-Information ''
Write-Information 'Checking Eclipse Pro Agent health endpoint...'
Write-Information ''

try {
    $response = Invoke-WebRequest -Uri 'http://localhost:8081/api/system/version' -UseBasicParsing
    Write-Information ""Status Code: $($response.StatusCode)""
    Write-Information ""Agent Version: $($response.Content)""
}
catch {
    Write-Information ""ERROR: Failed to connect to Eclipse Pro Agent""
    Write-Information ""Error Details: $_""
}

Write-Information ''
Write-Information 'Checking service status...'
Get-Service DRADEREXEclipse* | ForEach-Object {
    Write-Information ""Service: $($_.Name) - Status: $($_.Status) - StartType: $($_.StartType)""
}

Write-Information ''
Write-Information 'Diagnostics complete.'
";
                
                // Write script to temp file with .ps1 extension
                var tempFile = Path.GetTempFileName();
                // Keeps the unique temp name and swaps only the extension, for example tmpAB12.tmp
                // becomes tmpAB12.ps1 in the same folder, because the PowerShell runner is given a
                // .ps1 path.
                var scriptPath = Path.ChangeExtension(tempFile, ".ps1");
                await File.WriteAllTextAsync(scriptPath, diagnosticScript);
                // The empty temp file only gave the script its unique name.
                File.Delete(tempFile);
                
                // Output lines are timestamped and advance the progress; error lines are
                // timestamped and prefixed with ERROR but leave the progress unchanged.
                await Utility.FileSystem.RunAndMonitorPowershell(
                    scriptPath,
                    async output =>
                    {
                        _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] {output}\n";
                        _state.InstallProgress = Math.Min(_state.InstallProgress + 10, 90);
                        await Task.CompletedTask;
                    },
                    async error =>
                    {
                        _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] ERROR: {error}\n";
                        await Task.CompletedTask;
                    }
                );
                
                // Removes the script once the runner has returned.
                if (File.Exists(scriptPath))
                {
                    File.Delete(scriptPath);
                }
                
                // Jumps to 100 whatever value the per-line increments reached.
                _state.InstallProgress = 100;
                _state.StatusMessage = "Diagnostics complete";
                _state.InstallOutput += $"\n[{DateTime.Now:HH:mm:ss}] Diagnostics finished.\n";
            }
            catch (Exception ex)
            {
                // Failures go to both the status line and the output pane, and the method
                // completes normally instead of rethrowing.
                Logger.Error(ex, "Error running diagnostics");
                _state.StatusMessage = $"Diagnostics failed: {ex.Message}";
                _state.InstallOutput += $"\n[{DateTime.Now:HH:mm:ss}] Exception: {ex.Message}\n";
            }
            finally
            {
                // Clears the busy flag on both paths so the UI leaves its installing mode.
                _state.IsInstalling = false;
            }
        }
        
        /// <summary>
        /// Same flow as RunDiagnosticsAsync, including the +10-per-line progress capped at 90, but
        /// its script checks RavenDB and the Eclipse database.
        /// </summary>
        public async Task RunRavenDiagnosticsAsync()
        {
            try
            {
                _state.IsInstalling = true;
                _state.InstallProgress = 0;
                _state.StatusMessage = "Running RavenDB diagnostics...";
                _state.InstallOutput = "=== RavenDB Diagnostics ===\n";
                _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] Starting diagnostics...\n\n";
                
                // Reads the Eclipse database stats and prints selected fields from the JSON. If
                // that request fails, a second request to the server root tells "server up but
                // database missing or inaccessible" apart from "server not running". It then lists
                // the RavenDB service and reports the server executable's file version from a
                // fixed install folder.
                var diagnosticScript = @"
Write-Information 'Checking RavenDB database stats endpoint...'
Write-Information ''

try {
    $response = Invoke-WebRequest -Uri 'http://localhost:58085/databases/eclipse/stats' -UseBasicParsing
    Write-Information ""Status Code: $($response.StatusCode)""
    Write-Information ""Status Description: $($response.StatusDescription)""
    Write-Information ''
    Write-Information 'Response Headers:'
    $response.Headers.GetEnumerator() | ForEach-Object {
        Write-Information ""  $($_.Key): $($_.Value)""
    }
    Write-Information ''
    Write-Information 'Database Stats:'
    $stats = $response.Content | ConvertFrom-Json
    Write-Information ""  Database Name: $($stats.DatabaseName)""
    Write-Information ""  Document Count: $($stats.CountOfDocuments)""
    Write-Information ""  Index Count: $($stats.CountOfIndexes)""
    Write-Information ""  Size on Disk: $($stats.SizeOnDisk.HumaneSize)""
    Write-Information ''
    Write-Information 'Full Response:'
    Write-Information $response.Content
}
catch {
    Write-Information ""ERROR: Failed to connect to RavenDB""
    Write-Information ""Error Details: $_""
    Write-Information ''
    Write-Information 'Checking if RavenDB is running on the expected port...'
    try {
        $response = Invoke-WebRequest -Uri 'http://localhost:58085' -UseBasicParsing
        Write-Information 'RavenDB is running but database may not exist or be accessible'
    }
    catch {
        Write-Information 'RavenDB does not appear to be running on port 58085'
    }
}

Write-Information ''
Write-Information 'Checking RavenDB service status...'
Get-Service RavenDB | ForEach-Object {
    Write-Information ""Service: $($_.Name) - Status: $($_.Status) - StartType: $($_.StartType)""
}

Write-Information ''
Write-Information 'Checking RavenDB installation...'
$ravenPath = 'C:\RavenDB'
if (Test-Path $ravenPath) {
    Write-Information ""RavenDB installation found at: $ravenPath""
    $serverExe = Join-Path $ravenPath 'Server\Raven.Server.exe'
    if (Test-Path $serverExe) {
        $version = [System.Diagnostics.FileVersionInfo]::GetVersionInfo($serverExe)
        Write-Information ""RavenDB Version: $($version.FileVersion)""
    }
} else {
    Write-Information 'RavenDB installation not found at expected location'
}

Write-Information ''
Write-Information 'Diagnostics complete.'
";
                
                // Write script to temp file with .ps1 extension
                var tempFile = Path.GetTempFileName();
                // Same rename as in the other diagnostics: the temp name is kept with a .ps1
                // extension.
                var scriptPath = Path.ChangeExtension(tempFile, ".ps1");
                await File.WriteAllTextAsync(scriptPath, diagnosticScript);
                // The empty temp file only gave the script its unique name.
                File.Delete(tempFile);
                
                await Utility.FileSystem.RunAndMonitorPowershell(
                    scriptPath,
                    async output =>
                    {
                        _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] {output}\n";
                        // Nine output lines are enough to reach the 90 cap; further lines leave it
                        // there until completion sets 100.
                        _state.InstallProgress = Math.Min(_state.InstallProgress + 10, 90);
                        await Task.CompletedTask;
                    },
                    async error =>
                    {
                        _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] ERROR: {error}\n";
                        await Task.CompletedTask;
                    }
                );
                
                if (File.Exists(scriptPath))
                {
                    File.Delete(scriptPath);
                }
                
                _state.InstallProgress = 100;
                _state.StatusMessage = "RavenDB diagnostics complete";
                _state.InstallOutput += $"\n[{DateTime.Now:HH:mm:ss}] Diagnostics finished.\n";
            }
            catch (Exception ex)
            {
                // Reported like the server diagnostics: a status line and an output entry, with no
                // rethrow.
                Logger.Error(ex, "Error running RavenDB diagnostics");
                _state.StatusMessage = $"RavenDB diagnostics failed: {ex.Message}";
                _state.InstallOutput += $"\n[{DateTime.Now:HH:mm:ss}] Exception: {ex.Message}\n";
            }
            finally
            {
                _state.IsInstalling = false;
            }
        }
        
        /// <summary>
        /// Same flow and progress rule as RunDiagnosticsAsync, limited to the agent.
        /// </summary>
        public async Task RunProAgentDiagnosticsAsync()
        {
            try
            {
                _state.IsInstalling = true;
                _state.InstallProgress = 0;
                _state.StatusMessage = "Running Pro Agent diagnostics...";
                _state.InstallOutput = "=== Eclipse Pro Agent Diagnostics ===\n";
                _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] Starting diagnostics...\n\n";
                
                // Probes the agent's health and version endpoints separately, lists the agent
                // service, reports the agent executable's file version under the package folder,
                // and lists up to the last five .log files, with size and modification time, from
                // the agent log folder.
                var diagnosticScript = @"
Write-Information 'Checking Eclipse Pro Agent health endpoint...'
Write-Information ''

try {
    $response = Invoke-WebRequest -Uri 'http://localhost:8081/health' -UseBasicParsing
    Write-Information ""Status Code: $($response.StatusCode)""
    Write-Information ""Status Description: $($response.StatusDescription)""
    Write-Information ''
    Write-Information 'Response Headers:'
    $response.Headers.GetEnumerator() | ForEach-Object {
        Write-Information ""  $($_.Key): $($_.Value)""
    }
    Write-Information ''
    Write-Information 'Response Content:'
    Write-Information $response.Content
}
catch {
    Write-Information ""ERROR: Failed to connect to Eclipse Pro Agent""
    Write-Information ""Error Details: $_""
}

Write-Information ''
Write-Information 'Checking Eclipse Pro Agent version endpoint...'
Write-Information ''

try {
    $response = Invoke-WebRequest -Uri 'http://localhost:8081/api/system/version' -UseBasicParsing
    Write-Information ""Agent Version: $($response.Content)""
}
catch {
    Write-Information ""ERROR: Failed to get agent version""
    Write-Information ""Error Details: $_""
}

Write-Information ''
Write-Information 'Checking service status...'
Get-Service DRADEREXEclipseProAgent | ForEach-Object {
    Write-Information ""Service: $($_.Name) - Status: $($_.Status) - StartType: $($_.StartType)""
}

Write-Information ''
Write-Information 'Checking Pro Agent installation...'
$agentPath = 'C:\ProgramData\chocolatey\lib\draderex-eclipse-agent\tools'
if (Test-Path $agentPath) {
    Write-Information ""Pro Agent installation found at: $agentPath""
    $agentExe = Join-Path $agentPath 'DRADEREX.Eclipse.Agent.exe'
    if (Test-Path $agentExe) {
        $version = [System.Diagnostics.FileVersionInfo]::GetVersionInfo($agentExe)
        Write-Information ""Pro Agent File Version: $($version.FileVersion)""
    }
} else {
    Write-Information 'Pro Agent installation not found at expected location'
}

Write-Information ''
Write-Information 'Checking Pro Agent logs directory...'
$logPath = 'C:\ProgramData\DRADEREX Controls\DRADEREX.Eclipse.Agent'
if (Test-Path $logPath) {
    Write-Information ""Log directory exists: $logPath""
    $logFiles = Get-ChildItem -Path $logPath -Filter '*.log' | Select-Object -Last 5
    if ($logFiles) {
        Write-Information 'Recent log files:'
        $logFiles | ForEach-Object {
            Write-Information ""  $($_.Name) - Size: $($_.Length) bytes - Modified: $($_.LastWriteTime)""
        }
    }
} else {
    Write-Information 'Log directory not found'
}

Write-Information ''
Write-Information 'Diagnostics complete.'
";
                
                // Write script to temp file with .ps1 extension
                var tempFile = Path.GetTempFileName();
                // The script path differs from the temp file only by its .ps1 extension.
                var scriptPath = Path.ChangeExtension(tempFile, ".ps1");
                await File.WriteAllTextAsync(scriptPath, diagnosticScript);
                // The empty temp file only gave the script its unique name.
                File.Delete(tempFile);
                
                await Utility.FileSystem.RunAndMonitorPowershell(
                    scriptPath,
                    async output =>
                    {
                        _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] {output}\n";
                        // Progress rises by 10 per output line and stops at 90 until completion
                        // sets 100.
                        _state.InstallProgress = Math.Min(_state.InstallProgress + 10, 90);
                        await Task.CompletedTask;
                    },
                    async error =>
                    {
                        _state.InstallOutput += $"[{DateTime.Now:HH:mm:ss}] ERROR: {error}\n";
                        await Task.CompletedTask;
                    }
                );
                
                if (File.Exists(scriptPath))
                {
                    File.Delete(scriptPath);
                }
                
                _state.InstallProgress = 100;
                _state.StatusMessage = "Pro Agent diagnostics complete";
                _state.InstallOutput += $"\n[{DateTime.Now:HH:mm:ss}] Diagnostics finished.\n";
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error running Pro Agent diagnostics");
                // The failure text is written to both the status line and the output, and the busy
                // flag is cleared by the finally below.
                _state.StatusMessage = $"Pro Agent diagnostics failed: {ex.Message}";
                _state.InstallOutput += $"\n[{DateTime.Now:HH:mm:ss}] Exception: {ex.Message}\n";
            }
            finally
            {
                _state.IsInstalling = false;
            }
        }
    }
}
