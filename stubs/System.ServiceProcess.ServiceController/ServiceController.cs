// Stand-in for System.ServiceProcess.ServiceController (Windows service manager), for the Linux/Mono build.
// Works on the service table in folder services/ of the current folder (the stand-in machine root):
// services/<Name> holds the service's exe path, services/<Name>.pid the pid while it runs.
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

namespace System.ServiceProcess;

/// <summary>
/// Runs each registered service as a detached mono process and tracks it through a pid file beside
/// its entry in the services table, so Start, Stop, Status and WaitForStatus all read and write
/// files rather than asking a service manager.
/// </summary>
public class ServiceController : IDisposable
{
    private readonly string _name;

    public ServiceController(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentException("The service name is empty.", nameof(name));
        }

        _name = name;
    }

    public string ServiceName => _name;

    public ServiceControllerStatus Status
    {
        get
        {
            RequireRegistered();
            // Read anew on every call and only ever Running or Stopped, unlike the public class,
            // which caches the status until Refresh is called and can also report pending states.
            return RunningPid() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
        }
    }

    private static string Root => Directory.GetCurrentDirectory();

    private string EntryPath => Path.Combine(Root, "services", _name);

    private string PidPath => EntryPath + ".pid";

    public void Start()
    {
        RequireRegistered();
        if (RunningPid() != null)
        {
            throw new InvalidOperationException($"Cannot start service {_name} on computer '.'.",
                new InvalidOperationException("An instance of the service is already running."));
        }

        var startInfo = new ProcessStartInfo("setsid", "sh -c \"exec mono \\\"$SERVICE_EXE\\\" >> \\\"$SERVICE_LOG\\\" 2>&1 < /dev/null\"")
        {
            UseShellExecute = false,
            WorkingDirectory = Root,
        };
        startInfo.EnvironmentVariables["SERVICE_EXE"] = File.ReadAllText(EntryPath).Trim();
        startInfo.EnvironmentVariables["SERVICE_LOG"] = EntryPath + ".log";

        // setsid does not fork (the child is not a group leader) and sh execs mono, so this pid is the service's.
        using (var process = Process.Start(startInfo))
        {
            File.WriteAllText(PidPath, process.Id.ToString(CultureInfo.InvariantCulture));
        }
    }

    public void Stop()
    {
        RequireRegistered();
        var pid = RunningPid();
        if (pid == null)
        {
            throw new InvalidOperationException($"Cannot stop {_name} service on computer '.'.",
                new InvalidOperationException("The service has not been started."));
        }

        try
        {
            using (var process = Process.GetProcessById(pid.Value))
            {
                process.Kill();
            }
        }
        catch (ArgumentException)
        {
            // Already gone.
        }
        catch (InvalidOperationException)
        {
            // Already gone.
        }

        File.Delete(PidPath);
        for (var i = 0; i < 50 && IsAlive(pid.Value); i++)
        {
            Thread.Sleep(100);
        }
    }

    /// <summary>Polls the status; throws System.ServiceProcess.TimeoutException when the time runs out.</summary>
    public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
    {
        var deadline = DateTime.UtcNow + timeout;
        while (Status != desiredStatus)
        {
            if (DateTime.UtcNow >= deadline)
            {
                throw new TimeoutException("Time out has expired and the operation has not been completed.");
            }

            Thread.Sleep(250);
        }
    }

    public void Dispose()
    {
    }

    private void RequireRegistered()
    {
        if (!File.Exists(EntryPath))
        {
            throw new InvalidOperationException($"Service {_name} was not found on computer '.'.",
                new InvalidOperationException("The specified service does not exist as an installed service."));
        }
    }

    private int? RunningPid()
    {
        if (!File.Exists(PidPath)
            || !int.TryParse(File.ReadAllText(PidPath).Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var pid))
        {
            return null;
        }

        return IsAlive(pid) ? pid : (int?)null;
    }

    /// <summary>Alive = /proc/pid/stat exists with a state other than Z (zombie).</summary>
    private static bool IsAlive(int pid)
    {
        try
        {
            var stat = File.ReadAllText($"/proc/{pid}/stat");
            var state = stat.Substring(stat.LastIndexOf(')') + 1).Trim();
            return state.Length > 0 && state[0] != 'Z';
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }
}
