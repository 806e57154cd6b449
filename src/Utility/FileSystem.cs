/*
 * Wraps file, archive, process and service operations as static helpers that log through one
 * shared logger before they act. Archives are unpacked with a check that keeps every entry inside
 * the target folder. Folders are packed into a zip whose name gets a letter suffix rather than
 * replacing an existing file. Processes are found by a case-insensitive part of their name,
 * through NameContains, for both the running check and the close-then-kill loop. External commands
 * and PowerShell scripts either feed their output line by line or record by record to caller
 * callbacks, or have all their output read and checked for an expected text.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.ServiceProcess;

namespace DRADEREX.Eclipse.Toolbox.Utility;

public static class FileSystem
{
    /// <summary>
    /// One logger for every method here, named after this class.
    /// </summary>
    private static readonly IToolboxLogger Logger = new Logger(typeof(FileSystem));
    public static bool FileExists(string filePath)
    {
        Logger.Debug($"Checking if file exists: {filePath}");
        return File.Exists(filePath);
    }

    public static void CreateDirectory(string directoryPath)
    {
        Directory.CreateDirectory(directoryPath);
    }

    /// <summary>
    /// Unpacks every entry of the zip under installLocation, where an empty location means the
    /// current folder. An entry that resolves outside that folder stops the extraction with an
    /// IOException, and entries handled before it stay written.
    /// </summary>
    public static void ExtractFile(string zipFilePath, string installLocation)
    {
        Logger.Debug($"Extracting {zipFilePath} to {installLocation}");
        using var archive = ZipFile.OpenRead(zipFilePath);
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(installLocation) ? "." : installLocation);
        // The trailing separator makes the prefix check below match whole folder names: without
        // it, a base of C:\app would also accept C:\app2\x.txt.
        if (!Path.EndsInDirectorySeparator(basePath))
        {
            basePath += Path.DirectorySeparatorChar;
        }

        foreach (var entry in archive.Entries)
        {
            var destinationPath = Path.Combine(installLocation, entry.FullName);
            // Resolving against the full base collapses any .. segments, so an entry named
            // ../x.txt lands in the parent folder and fails the check below.
            var fullDestinationPath = Path.GetFullPath(Path.Combine(basePath, entry.FullName));
            if (!fullDestinationPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException($"The archive entry {entry.FullName} resolves outside of {installLocation}");
            }

            Logger.Debug($"Extracting {entry.FullName} to {destinationPath}");
            // Zip entries for folders end in a forward slash and carry no data.
            if (entry.FullName.EndsWith('/'))
            {
                Logger.Debug($"Creating directory {destinationPath}");
                Directory.CreateDirectory(destinationPath);
            }
            else
            {
                // An archive need not hold an entry for each folder, so the file's folder is made
                // first. Existing files are overwritten, which lets an upgrade lay new files over
                // an old install.
                Directory.CreateDirectory(Path.GetDirectoryName(fullDestinationPath)!);
                entry.ExtractToFile(destinationPath, true);
            }
        }
    }

    /// <summary>
    /// Runs processName from installLocation, which also becomes the working folder so the program
    /// finds files beside it. Without shell execution the file must be something the OS can start
    /// directly; OpenFile passes true so that a document opens in its associated program.
    /// </summary>
    public static void LaunchProcess(string installLocation, string processName, bool useShellExecute = false)
    {
        Logger.Debug($"Launching {processName} from {installLocation}");
        var filePath = Path.Combine(installLocation, processName);
        if (!File.Exists(filePath))
        {
            throw new FileNotFoundException($"The file {filePath} does not exist");
        }

        Process.Start(new ProcessStartInfo(filePath) { WorkingDirectory = installLocation, UseShellExecute = useShellExecute });
    }

    public static void OpenFolder(string folderPath)
    {
        Logger.Debug($"Opening folder: {folderPath}");
        // Explorer is handed the folder without its trailing separator, which opens the same folder.
        Process.Start("explorer.exe", folderPath.TrimEnd('\\', '/'));
    }

    /// <summary>
    /// filePath is the folder and fileName the name inside it. LaunchProcess joins them, so a
    /// missing file throws FileNotFoundException before anything opens.
    /// </summary>
    public static void OpenFile(string filePath, string fileName)
    {
        Logger.Debug($"Opening file: {filePath}{fileName}");
        LaunchProcess(filePath, fileName, true);
    }

    /// <summary>
    /// The match is on a case-insensitive part of the name, so a query of note counts a running
    /// notepad.
    /// </summary>
    public static bool IsProcessRunning(string processName)
    {
        return Process.GetProcesses().Where(p => NameContains(p, processName)).ToArray().Length > 0;
    }

    /// <summary>
    /// Asks every matching process to close its main window, then every 100 ms looks the processes
    /// up again and kills whatever still matches. It returns only once a lookup finds no match, so
    /// a process has about 100 ms to exit on its own before the first kill.
    /// </summary>
    public static void WaitForProcessToExit(string processName)
    {
        Logger.Debug($"Waiting for {processName} to exit");
        var processes = GetProcessesByName(processName);

        foreach (var processToClose in processes)
        {
            Logger.Trace($"Attempting to close {processName} with PID {processToClose.Id} at {DateTime.Now:HH:mm:ss.fff}");
            // CloseMainWindow only posts a close request; a process without a main window ignores
            // it and is left for the kill loop.
            processToClose.CloseMainWindow();
        }

        while (processes.Length > 0)
        {
            Thread.Sleep(100);
            processes = GetProcessesByName(processName);

            foreach (var processToKill in processes)
            {
                Logger.Trace($"Attempting to KILL {processName} with PID {processToKill.Id} at {DateTime.Now:HH:mm:ss.fff}");
                try
                {
                    processToKill.Kill();
                }
                catch (InvalidOperationException)
                {
                    // It exited on its own since it was listed.
                }
            }
        }
    }

    /// <summary>
    /// Writes every file under sourceDirectory, at any depth, into a new zip, skipping each file
    /// for which ignoreListFunc returns true.
    /// </summary>
    public static void ZipDirectory(string sourceDirectory, string destinationZipFilePath, Func<FileInfo, bool> ignoreListFunc)
    {
        Logger.Debug($"Zipping {sourceDirectory} to {destinationZipFilePath}");
        var zipFilePath = destinationZipFilePath;
        var index = 0;
        // An existing zip is never replaced. With backup.zip taken the archive becomes
        // backup-A.zip, then backup-B.zip, and so on, each try built from the original name rather
        // than the previous try.
        while (File.Exists(zipFilePath))
        {
            index++;
            var suffix = '-' + ((char)('A' + index - 1)).ToString();
            var directory = Path.GetDirectoryName(destinationZipFilePath);
            var fileName = Path.GetFileNameWithoutExtension(destinationZipFilePath);
            var extension = Path.GetExtension(destinationZipFilePath);
            if (directory != null && fileName != null && extension != null)
            {
                zipFilePath = Path.Combine(directory, fileName + suffix + extension);
            }
        }

        using var fileStream = new FileStream(zipFilePath, FileMode.Create);
        using var archive = new ZipArchive(fileStream, ZipArchiveMode.Update);
        var directoryInfo = new DirectoryInfo(sourceDirectory);
        foreach (var file in directoryInfo.EnumerateFiles("*", SearchOption.AllDirectories))
        {
            Logger.Trace($"Adding {file.FullName} to the zip archive");
            if (!ignoreListFunc.Invoke(file))
            {
                // The slice cuts the source path's characters off the front, so with source
                // C:\data the file C:\data\logs\a.txt is stored as \logs\a.txt.
                archive.CreateEntryFromFile(file.FullName, file.FullName[sourceDirectory.Length..]);
            }
        }
    }

    /// <summary>
    /// Returns null when the file is missing or reading it raises an IOException; otherwise the
    /// file's version string is parsed into a Version.
    /// </summary>
    public static Version? GetFileVersion(string filePath)
    {
        Logger.Debug($"Getting file version for {filePath}");
        try
        {
            if (!File.Exists(filePath))
            {
                return null;
            }

            return FileVersionInfo.GetVersionInfo(filePath) != null ? new Version(FileVersionInfo.GetVersionInfo(filePath)?.FileVersion) : null;
        }
        catch (IOException)
        { }

        return null;
    }

    /// <summary>
    /// Runs the script in its own runspace on a pool thread, so the caller can await without
    /// blocking while PowerShell's synchronous Invoke runs. The optional version and branch are
    /// passed as named script parameters only when they are given. Error and information records
    /// are forwarded as they arrive, and the handlers' tasks are started but not awaited.
    /// </summary>
    public static async Task RunAndMonitorPowershell(string scriptPath, Func<string, Task> outputHandler, Func<string, Task> errorHandler,
        Version? version = null, string? branch = null)
    {
        Logger.Debug($"Running script {scriptPath}");
        await Task.Run(() =>
        {
            var initialSessionState = InitialSessionState.CreateDefault();
            // Bypass lets the script text run without being blocked by execution policy inside
            // this runspace.
            initialSessionState.ExecutionPolicy = Microsoft.PowerShell.ExecutionPolicy.Bypass;
            using var runspace = RunspaceFactory.CreateRunspace(initialSessionState);
            runspace.Open();
            using var ps = PowerShell.Create();
            ps.Runspace = runspace;
            // The file's text is added as a script block, and the parameters added next bind to
            // it.
            ps.AddScript(File.ReadAllText(scriptPath));

            if (version != null)
            {
                ps.AddParameter("-specificVersion", version);
            }

            if (!string.IsNullOrWhiteSpace(branch))
            {
                ps.AddParameter("-installSpecificBranch", branch);
            }

            // Fires during Invoke for each error record; the exception's message chain is
            // flattened before it reaches errorHandler.
            ps.Streams.Error.DataAdded += (sender, args) =>
            {
                var errorRecord = ps.Streams.Error[args.Index];
                Logger.Error(errorRecord.Exception);
                errorHandler?.Invoke(errorRecord.Exception.CombineAllExceptionMessages());
            };

            // Information records include Write-Information output, and Write-Host output in
            // PowerShell 5 and later; a record with no message data is reported as fixed text.
            ps.Streams.Information.DataAdded += (sender, args) =>
            {
                var informationRecord = ps.Streams.Information[args.Index];
                Logger.Info(informationRecord?.MessageData?.ToString() ?? "No output to Info");
                outputHandler?.Invoke(informationRecord?.MessageData?.ToString() ?? "No output to Info");
            };

            ps.Invoke();
        });

        Logger.Debug($"Completed running script {scriptPath}");
    }

    /// <summary>
    /// Runs the command to completion with no window and reports whether its stdout holds
    /// expectedOutput, ignoring case. The text is matched as plain text, or with useRegex as a
    /// regular expression found anywhere in the output. Stderr is read and logged but never
    /// checked.
    /// </summary>
    public static bool RunCommandAndMonitorForOutput(string command, string arguments, string expectedOutput, bool useRegex = false)
    {
        using var process = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = command,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            }
        };

        process.Start();
        // Stderr is drained while stdout is read, so a command that fills the stderr pipe first
        // does not stall here.
        var errorRead = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        var error = errorRead.Result;

        // A command containing choco with list in its arguments, or with no arguments, has its
        // output logged only when the output is empty or mentions error, which keeps long package
        // lists out of the log. Output from any other command is always logged, empty included.
        if (!(command.Contains("choco", StringComparison.OrdinalIgnoreCase) && (arguments.Contains("list", StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(arguments)))
            && !string.IsNullOrEmpty(output))
        {
            Logger.Debug($"Command output: {output}");
        }
        else if (string.IsNullOrEmpty(output) || output.Contains("error", StringComparison.OrdinalIgnoreCase))
        {
            Logger.Debug($"Command output: {output}");
        }

        if (!string.IsNullOrEmpty(error))
        {
            Logger.Debug($"Command error: {error}");
        }
        // Both streams have already been read to their end, so this wait only collects the exit.
        process.WaitForExit();

        if (!useRegex)
        {
            return output.Contains(expectedOutput, StringComparison.OrdinalIgnoreCase);
        }
        else
        {
            return System.Text.RegularExpressions.Regex.IsMatch(output, expectedOutput, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
        }
    }

    /// <summary>
    /// Starts the command without a window and hands each non-empty stdout and stderr line to its
    /// handler as it arrives. It then waits for exit on a pool thread and calls onCompleteHandler.
    /// The handlers' tasks are not awaited, and the two handlers may run at the same time on reader
    /// threads.
    /// </summary>
    public static async Task RunCommand(string command, string arguments, Func<string, Task>? outputHandler, Func<string, Task>? errorHandler, Action? onCompleteHandler = null)
    {
        Logger.Debug($"Running command: {command} {arguments}");
        using var process = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = command,
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true
            }
        };

        process.OutputDataReceived += (sender, e) =>
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                outputHandler?.Invoke(e.Data);
            }
        };

        process.ErrorDataReceived += (sender, e) =>
        {
            if (!string.IsNullOrEmpty(e.Data))
            {
                errorHandler?.Invoke(e.Data);
            }
        };

        process.Start();
        // The asynchronous reads can begin only after Start, and no line events fire until they
        // do.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        // With output read asynchronously, WaitForExit also waits for both streams to reach their
        // end, so the last lines are handed out before onCompleteHandler runs.
        await Task.Run(() =>
        {
            process.WaitForExit();
        });

        onCompleteHandler?.Invoke();
    }

    /// <summary>
    /// Reports true only for Running, so a service that is starting or paused reads as false. A
    /// name with no installed service raises InvalidOperationException and also gives false.
    /// </summary>
    public static bool IsServiceRunning(string serviceName)
    {
        try
        {
            Logger.Debug($"Checking if service {serviceName} is running");
            using var serviceController = new ServiceController(serviceName);
            return serviceController.Status == ServiceControllerStatus.Running;
        }
        catch (InvalidOperationException ex)
        {
            Logger.Error(ex);
            return false;
        }
    }

    /// <summary>
    /// Starts the service only from Stopped and returns without waiting for it to reach Running.
    /// Any other state is left alone, and failures are logged, not thrown.
    /// </summary>
    public static void StartService(string serviceName)
    {
        try
        {
            Logger.Debug($"Attempting to start service {serviceName}");
            using var serviceController = new ServiceController(serviceName);
            if (serviceController.Status == ServiceControllerStatus.Stopped)
            {
                serviceController.Start();
            }
        }
        catch (InvalidOperationException ex)
        {
            Logger.Error(ex);
            return;
        }
    }

    /// <summary>
    /// Sends a stop only to a Running service and does not wait for it to reach Stopped; failures
    /// are logged, not thrown.
    /// </summary>
    public static void StopService(string serviceName)
    {
        try
        {
            Logger.Debug($"Attempting to stop service {serviceName}");
            using var serviceController = new ServiceController(serviceName);
            if (serviceController.Status == ServiceControllerStatus.Running)
            {
                serviceController.Stop();
            }
        }
        catch (InvalidOperationException ex)
        {
            Logger.Error(ex);
            return;
        }
    }

    /// <summary>
    /// Under Mono the name of a listed process is read afterwards, and reading it throws once the
    /// process has exited; an exited process does not match.
    /// </summary>
    private static bool NameContains(Process process, string name)
    {
        try
        {
            return process.ProcessName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0;
        }
        catch (InvalidOperationException)
        {
            return false;
        }
    }

    /// <summary>
    /// Uses the same part-of-name match as IsProcessRunning but returns the processes themselves,
    /// so callers can act on them.
    /// </summary>
    internal static Process[] GetProcessesByName(string name)
    {
        var processes = Process.GetProcesses().Where(p => NameContains(p, name)).ToArray();

        Logger.Debug($"Found {processes.Length} running processes with the name {name} at {DateTime.Now:HH:mm:ss.fff}");
        return processes;
    }
}
