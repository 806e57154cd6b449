/*
 * Drives the whole Update button flow in a running Toolbox on a freshly laid-out machine, then
 * checks the result on screen, on disk and in the backup archive. The _machine field lays out the
 * machine and starts the portal before the test body runs, and Dispose stops both. The test seeds
 * history files and a package entry, clicks once, waits for the Supervisor to report running, and
 * only then reads labels, the extracted help file and the backup's entries.
 */
using System.IO.Compression;
using DRADEREX.Eclipse.Toolbox.Tests.Support;

namespace DRADEREX.Eclipse.Toolbox.Tests.Jobs;

/// <summary>
/// The Update button: Classic downloaded, backed up, extracted and relaunched, the Pro
/// upgrade check refused by the portal, then the Supervisor installed.
/// </summary>
public class UpdateJobTests : IDisposable
{
    /// <summary>
    /// The test only reads this archive and never creates it, so it must come from the update
    /// itself.
    /// </summary>
    private const string Backup = @"C:\ProgramData\DRADEREX Controls\DRADEREX.Eclipse.Toolbox\Backups\8.4.0.0.zip";
    /// <summary>
    /// xUnit builds a new instance per test, so each test gets a fresh machine; construction also
    /// makes the machine root the current folder, which is why "packages/..." below resolves inside
    /// it.
    /// </summary>
    private readonly StandInMachine _machine = new();

    [Fact]
    public void Update_InstallsClassic_ReportsTheProRefusal_AndInstallsTheSupervisor()
    {
        Directory.CreateDirectory(@"C:\eclipse\/history");
        // The old file is stamped seven months back and the recent one a month back; the final
        // assertions expect only the recent one in the backup.
        var old = $@"C:\eclipse\/history/A01{DateTime.Now.AddMonths(-7):yyyyMMdd}.DBF";
        var recent = $@"C:\eclipse\/history/A01{DateTime.Now.AddMonths(-1):yyyyMMdd}.DBF";
        foreach (var file in new[] { old, recent, @"C:\eclipse\/old-backup.txt" })
        {
            File.WriteAllText(file, "data");
        }
        // A package need not hold an entry for each of its folders.
        using (var package = ZipFile.Open("packages/eclipse-classic-8.5.0.0.zip", ZipArchiveMode.Update))
        {
            using var help = new StreamWriter(package.CreateEntry("help/notes.txt").Open());
            help.Write("Eclipse Classic help");
        }
        using var toolbox = new RunningToolbox();

        // Click returns at once; the waits below are what let the update run.
        toolbox.Click("btnUpdateAll", null);

        // The Supervisor comes last, so its Running label marks the end of the whole flow, hence
        // the longer 180-second wait.
        toolbox.WaitForText("supervisorComponent", "lblRunning", "Running", 180);
        Assert.Equal("8.5.0", toolbox.Text("eclipseClassicComponent", "lblCurrentVersion"));
        Assert.Equal("Eclipse Classic help", File.ReadAllText(@"C:\eclipse\/help/notes.txt"));
        toolbox.WaitForText("eclipseClassicComponent", "lblRunning", "Running");
        // The Pro refusal is reported in lblErrors but does not stop the Supervisor install after
        // it.
        Assert.Contains("No upgrade entitlement is on record for this server.", toolbox.OnUi(() => toolbox.Control<Label>("lblErrors").Text));
        Assert.Equal("2.0.0", toolbox.Text("supervisorComponent", "lblCurrentVersion"));
        using var backup = ZipFile.OpenRead(Backup);
        var entries = backup.Entries.Select(entry => entry.FullName).ToList();
        Assert.Contains(entries, name => name.EndsWith("xllink.exe"));
        Assert.Contains(entries, name => name.EndsWith(Path.GetFileName(recent)));
        Assert.DoesNotContain(entries, name => name.EndsWith(Path.GetFileName(old)) || name.EndsWith("old-backup.txt"));
    }

    public void Dispose() => _machine.Dispose();
}
