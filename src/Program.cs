/*
 * Starts the toolbox: it sets up file logging under the ProgramData folder, rejects non-Windows
 * hosts, runs the Velopack startup hooks, clears stale supervisor locks, and relaunches itself
 * elevated when it is not already an administrator. Only an elevated process reaches the App run
 * loop; the unelevated one exits right after starting the elevated copy. Any exception from these
 * steps is logged, if the logger exists yet, and shown in a message box.
 */
using DRADEREX.Eclipse.Toolbox.Utility;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
using Velopack;

namespace DRADEREX.Eclipse.Toolbox;

internal static class Program
{
  [STAThread]
  static void Main()
  {
    // Declared outside the try so the catch can log. It stays null if configuration or the OS
    // check throws, hence the null-conditional call in the catch.
    IToolboxLogger ? logger = null;
    try
    {

      // Initialize the centralized logger
      Logger.Configure(Path.Combine(Environment.ExpandEnvironmentVariables(@"%PROGRAMDATA%"), @"DRADEREX Controls\DRADEREX.Eclipse.Toolbox"));

      //// Check for the correct operating system.
      if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows) && Type.GetType("Mono.Runtime") == null)
      {
        MessageBox.Show("This application requires Windows OS.", "OS Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
        return;
      }

      logger = new Logger(typeof(Program));
      logger.Info("Starting DRADEREX Eclipse Toolbox");


      // --- Velopack integration ---
      logger.Info("Starting Velopack");
      // Runs before the admin check, so install and update hooks are handled even by the
      // unelevated process.
      VelopackApp.Build()
        .OnAfterInstallFastCallback((version) => { })
        .OnFirstRun((version) => { })
        .Run();


      logger.Info("Checking for stale supervisor lock files");
      SupervisorLock.EnsureUnlocked();

      // Check if the application is running as administrator.
      var isAdmin = new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
      if (!isAdmin)
      {
        var psi = new ProcessStartInfo
        {
          UseShellExecute = true,
          WorkingDirectory = Environment.CurrentDirectory,
          FileName = Process.GetCurrentProcess().MainModule?.FileName,
          Verb = "runas" // Re-run as admin
        };
        logger.Info($"Restarting application as administrator: {psi.FileName}");
        try
        {
          // Declining the elevation prompt makes this throw, which lands in the catch below.
          Process.Start(psi);
        }
        catch (Exception ex)
        {
          logger.Error(ex, "Failed to restart as administrator");
          MessageBox.Show("This application requires administrator privileges. Please run as administrator.", "Permission Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
        return;
      }

      new App().Run();
    }
    catch (Exception ex)
    {
      logger?.Error(ex);
      MessageBox.Show($"Fatal error during startup: {ex.Message}", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
  }


}
