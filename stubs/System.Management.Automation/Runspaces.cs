// Stand-in for the runspace types of Windows PowerShell hosting, for the Linux/Mono build.
// Each script runs in its own pwsh process, so a runspace only carries its session settings.
using Microsoft.PowerShell;

namespace System.Management.Automation.Runspaces;

public sealed class InitialSessionState
{
    private InitialSessionState()
    {
    }

    public ExecutionPolicy ExecutionPolicy { get; set; } = ExecutionPolicy.Default;

    public static InitialSessionState CreateDefault() => new InitialSessionState();
}

public static class RunspaceFactory
{
    public static Runspace CreateRunspace(InitialSessionState initialSessionState) => new Runspace(initialSessionState);
}

public sealed class Runspace : IDisposable
{
    internal Runspace(InitialSessionState initialSessionState)
    {
        InitialSessionState = initialSessionState ?? throw new ArgumentNullException(nameof(initialSessionState));
    }

    public InitialSessionState InitialSessionState { get; }

    internal bool IsOpen { get; private set; }

    public void Open() => IsOpen = true;

    public void Dispose() => IsOpen = false;
}
