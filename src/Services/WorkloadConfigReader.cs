namespace DRADEREX.Eclipse.Toolbox.Services;

/// <summary>
/// Reads which workloads the Eclipse Supervisor manages from its workload configuration: one
/// workload name a line (Classic, Server, Agent, RavenDb). No file means none is managed.
/// </summary>
public class WorkloadConfigReader
{
    private static string ConfigPath => Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\DRADEREX Controls\DRADEREX.Eclipse\workloads.txt");

    private readonly HashSet<string> _workloads;

    public WorkloadConfigReader()
    {
        _workloads = new HashSet<string>(File.Exists(ConfigPath) ? File.ReadAllLines(ConfigPath).Select(line => line.Trim()) : [], StringComparer.OrdinalIgnoreCase);
    }

    public bool IsClassicSupervisorManaged() => _workloads.Contains("Classic");

    public bool IsServerSupervisorManaged() => _workloads.Contains("Server");

    public bool IsAgentSupervisorManaged() => _workloads.Contains("Agent");

    public bool IsRavenDbSupervisorManaged() => _workloads.Contains("RavenDb");
}
