using System.Diagnostics;
using System.Net.Sockets;
using System.Text.Json.Nodes;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DRADEREX.Eclipse.Toolbox.Tests.Support;

/// <summary>
/// The stand-ins of stubs/ as the tests use them: the portal on the port the tests' App.config
/// names, and the stand-in machine, laid out fresh, in which the test process then works as the
/// Toolbox does (current folder, PROGRAMDATA, PATH).
/// </summary>
public static class StandIns
{
    public const int PortalPort = 58091;
    public static readonly string Repo = FindRepo();
    public static readonly string MachineRoot = Path.Combine(Path.GetTempPath(), "toolbox-tests-machine");

    static StandIns()
    {
        Environment.SetEnvironmentVariable("PROGRAMDATA", @"C:\ProgramData");
        Environment.SetEnvironmentVariable("PATH", $"{Repo}/stubs:{Repo}/.tools:{Environment.GetEnvironmentVariable("PATH")}");
    }

    private static string FindRepo()
    {
        var folder = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(folder, "stubs", "machine")))
        {
            folder = Path.GetDirectoryName(folder.TrimEnd('/'))!;
        }
        return folder;
    }

    /// <summary>
    /// Runs a command to its end and returns its output; a failure fails the test.
    /// </summary>
    public static string Run(string command, string arguments, string? workingDirectory = null)
    {
        var startInfo = new ProcessStartInfo(command, arguments)
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = workingDirectory ?? Environment.CurrentDirectory
        };
        using var process = Process.Start(startInfo)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.True(process.ExitCode == 0, $"{command} {arguments} failed: {output}{error.Result}");
        return output;
    }

    /// <summary>
    /// Writes the portal stand-in's data (stubs/portal.json) to a file, changed by the test.
    /// </summary>
    public static void WritePortalData(string dataFile, Action<JsonNode> change)
    {
        var data = JsonNode.Parse(File.ReadAllText(Path.Combine(Repo, "stubs", "portal.json")))!;
        change(data);
        File.WriteAllText(dataFile, data.ToJsonString());
    }

    public static Process StartPortal(string dataFile, string packagesFolder)
    {
        var portal = Process.Start(new ProcessStartInfo(Path.Combine(Repo, "stubs", "portal"), $"{PortalPort} \"{dataFile}\" \"{packagesFolder}\"") { UseShellExecute = false })!;
        WaitFor(() => IsListening(PortalPort), "the portal stand-in to listen");
        return portal;
    }

    private static bool IsListening(int port)
    {
        try
        {
            using var client = new TcpClient("127.0.0.1", port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public static T WaitFor<T>(Func<T> probe, string what, int seconds = 90)
    {
        var until = DateTime.Now.AddSeconds(seconds);
        while (true)
        {
            var value = probe();
            if (!EqualityComparer<T>.Default.Equals(value, default!))
            {
                return value;
            }
            Assert.True(DateTime.Now < until, $"Timed out waiting for {what}");
            Thread.Sleep(200);
        }
    }

    public static void WaitFor(Func<bool> probe, string what, int seconds = 90) => WaitFor<bool>(probe, what, seconds);
}

/// <summary>
/// A fresh stand-in machine (stubs/machine) with the portal stand-in serving its data, for one test.
/// </summary>
public sealed class StandInMachine : IDisposable
{
    private readonly Process _portal;

    public StandInMachine()
    {
        Environment.CurrentDirectory = StandIns.Repo;
        StandIns.Run(Path.Combine(StandIns.Repo, "stubs", "machine"), StandIns.MachineRoot);
        Environment.CurrentDirectory = StandIns.MachineRoot;
        _portal = StandIns.StartPortal(PortalData, Path.Combine(StandIns.MachineRoot, "packages"));
    }

    public string PortalData => Path.Combine(StandIns.MachineRoot, "portal.json");

    /// <summary>
    /// Runs the Chocolatey stand-in in the machine, as the Toolbox's scripts do.
    /// </summary>
    public string Choco(string arguments) => StandIns.Run(Path.Combine(StandIns.Repo, "stubs", "choco"), arguments);

    public void Dispose()
    {
        _portal.Kill();
        _portal.WaitForExit();
        Environment.CurrentDirectory = StandIns.Repo;
        StandIns.Run(Path.Combine(StandIns.Repo, "stubs", "machine"), $"--stop {StandIns.MachineRoot}");
    }
}
