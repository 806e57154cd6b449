/*
 * Checks the four supervisor-managed flags WorkloadConfigReader reads from workloads.txt under
 * PROGRAMDATA. The constructor deletes that file and switches the current folder to a temporary
 * one; Dispose switches back to the repository and deletes the folder.
 */
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Tests.Support;

namespace DRADEREX.Eclipse.Toolbox.Tests.Services;

public class WorkloadConfigReaderTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "toolbox-tests-workloads");
    private string ConfigFile => Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%\DRADEREX Controls\DRADEREX.Eclipse\workloads.txt");

    public WorkloadConfigReaderTests()
    {
        // Reading Repo runs the StandIns static constructor, which sets PROGRAMDATA before
        // ConfigFile expands it.
        _ = StandIns.Repo;
        Directory.CreateDirectory(_folder);
        Environment.CurrentDirectory = _folder;
        File.Delete(ConfigFile);
    }

    [Fact]
    public void WithoutAConfiguration_NoWorkloadIsManaged()
    {
        var reader = new WorkloadConfigReader();

        Assert.False(reader.IsClassicSupervisorManaged() || reader.IsServerSupervisorManaged() || reader.IsAgentSupervisorManaged() || reader.IsRavenDbSupervisorManaged());
    }

    [Fact]
    public void TheNamedWorkloadsAreManaged()
    {
        // " RavenDb " still matches, so names are trimmed and matched whatever their case.
        File.WriteAllLines(ConfigFile, ["server", " RavenDb "]);

        var reader = new WorkloadConfigReader();

        Assert.True(reader.IsServerSupervisorManaged());
        Assert.True(reader.IsRavenDbSupervisorManaged());
        Assert.False(reader.IsClassicSupervisorManaged());
        Assert.False(reader.IsAgentSupervisorManaged());
    }

    public void Dispose()
    {
        Environment.CurrentDirectory = StandIns.Repo;
        Directory.Delete(_folder, true);
    }
}
