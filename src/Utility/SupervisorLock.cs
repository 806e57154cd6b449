/*
 * Keeps a lock file at a fixed path under ProgramData: CreateLock writes it with a timestamp,
 * RemoveLock deletes it, and IsLocked reports whether it exists. Creating and removing the file
 * log their failures instead of throwing, so a caller carries on whatever happens to the file.
 */
namespace DRADEREX.Eclipse.Toolbox.Utility;

public static class SupervisorLock
{
    private static readonly IToolboxLogger Logger = new Logger(typeof(SupervisorLock));
    private const string LockFileDirectory = @"C:\ProgramData\DRADEREX Controls";
    private const string LockFilePath = @"C:\ProgramData\DRADEREX Controls\supervisor-upgrade.lock";

    public static void CreateLock()
    {
        try
        {
            Logger.Info("Creating supervisor upgrade lock file to pause auto-recovery...");
            if (!Directory.Exists(LockFileDirectory))
            {
                Directory.CreateDirectory(LockFileDirectory);
            }
            // WriteAllText replaces any existing file, so a second CreateLock just rewrites the
            // timestamp.
            File.WriteAllText(LockFilePath, $"Locked by Eclipse Toolbox at {DateTime.Now:yyyy-MM-dd HH:mm:ss}");
            Logger.Debug("Supervisor lock file created at C:\\ProgramData\\DRADEREX Controls\\supervisor-upgrade.lock");
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"Failed to create supervisor lock file: {ex.Message}");
        }
    }

    public static void RemoveLock()
    {
        try
        {
            if (File.Exists(LockFilePath))
            {
                Logger.Info("Removing supervisor upgrade lock file to resume auto-recovery...");
                File.Delete(LockFilePath);
                Logger.Debug("Supervisor lock file removed successfully");
            }
        }
        catch (Exception ex)
        {
            Logger.Error(ex, $"Failed to remove supervisor lock file: {ex.Message}");
        }
    }

    public static bool IsLocked()
    {
        return File.Exists(LockFilePath);
    }

    /// <summary>
    /// Removes any lock that is present, whatever created it; when no file exists, nothing is
    /// logged.
    /// </summary>
    public static void EnsureUnlocked()
    {
        if (IsLocked())
        {
            Logger.Warn("Supervisor lock file exists - removing stale lock");
            RemoveLock();
        }
    }
}
