/*
 * Tests FileSystem's backup zipping, package extraction and command monitoring. The constructor
 * rebuilds a temporary folder holding a source tree with bin/a.dll and skip.tmp, and Dispose
 * deletes it.
 */
using System.IO.Compression;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox.Tests.Utility;

public class FileSystemTests : IDisposable
{
    private readonly string _folder = Path.Combine(Path.GetTempPath(), "toolbox-tests-files");

    public FileSystemTests()
    {
        // Removes a folder left by an earlier run so each test starts from the same tree.
        if (Directory.Exists(_folder))
        {
            Directory.Delete(_folder, true);
        }
        Directory.CreateDirectory(Path.Combine(_folder, "source", "bin"));
        File.WriteAllText(Path.Combine(_folder, "source", "bin", "a.dll"), "a");
        File.WriteAllText(Path.Combine(_folder, "source", "skip.tmp"), "skip");
    }

    [Fact]
    public void ZipDirectory_NeverOverwritesABackup_AndLeavesIgnoredFilesOut()
    {
        var backup = Path.Combine(_folder, "backup.zip");

        // The first call writes backup.zip without the .tmp file; the next two find it present and
        // write backup-A.zip, then backup-B.zip, instead of overwriting it.
        FileSystem.ZipDirectory(Path.Combine(_folder, "source"), backup, file => file.Extension == ".tmp");
        FileSystem.ZipDirectory(Path.Combine(_folder, "source"), backup, file => false);
        FileSystem.ZipDirectory(Path.Combine(_folder, "source"), backup, file => false);

        using (var first = ZipFile.OpenRead(backup))
        {
            // Entry names are relative to the source folder and start with a slash.
            Assert.Equal(["/bin/a.dll"], first.Entries.Select(entry => entry.FullName));
        }
        Assert.True(File.Exists(Path.Combine(_folder, "backup-A.zip")));
        Assert.True(File.Exists(Path.Combine(_folder, "backup-B.zip")));
    }

    [Fact]
    public void ExtractFile_RefusesAnEntryOutsideTheFolder()
    {
        var package = Path.Combine(_folder, "package.zip");
        using (var archive = ZipFile.Open(package, ZipArchiveMode.Create))
        {
            archive.CreateEntry("inside.txt");
            // This entry climbs out of the target folder, so extraction must throw and write
            // nothing beside it.
            archive.CreateEntry("../outside.txt");
        }

        Directory.CreateDirectory(Path.Combine(_folder, "target"));

        Assert.Throws<IOException>(() => FileSystem.ExtractFile(package, Path.Combine(_folder, "target")));
        Assert.False(File.Exists(Path.Combine(_folder, "outside.txt")));
    }

    [Fact]
    public void RunCommandAndMonitorForOutput_ReadsPastAFullErrorStream()
    {
        // The child writes 200000 bytes to its error stream before printing "done"; unless that
        // stream is drained, it blocks on a full pipe, and the 30-second wait catches the hang.
        var run = Task.Run(() => FileSystem.RunCommandAndMonitorForOutput("sh", "-c \"yes error | head -c 200000 >&2; echo done\"", "done"));

        Assert.True(run.Wait(TimeSpan.FromSeconds(30)), "the command to end");
        Assert.True(run.Result);
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }
}
