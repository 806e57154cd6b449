using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;

namespace DRADEREX.Eclipse.Toolbox;

/// <summary>
/// The Toolbox once started: loads the portal's versions, starts the services' monitors, shows the
/// main window and stops the monitors when it closes.
/// </summary>
public class App
{
    private static readonly IToolboxLogger Logger = new Logger(typeof(App));

    public void Run()
    {
        var versionService = new VersionService();
        // Loaded before the UI context exists, so the blocking wait cannot deadlock; the Classic
        // service reads the versions as it starts.
        versionService.LoadAsync().GetAwaiter().GetResult();

        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
        // The Pro and RavenDB services post their events through the context they are made on.
        SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());

        var classicService = new EclipseClassicService(versionService);
        var proService = new EclipseProService();
        var ravenDbService = new RavenDbService();
        var supervisorService = new SupervisorService(versionService);

        using var monitors = new CancellationTokenSource();
        Logger.Info("Starting services");
        classicService.Start(monitors.Token);
        proService.Start(monitors.Token);
        ravenDbService.Start(monitors.Token);
        supervisorService.Start(monitors.Token);

        var mainWindow = new MainWindow();
        mainWindow.SetDependencies(versionService, classicService, proService, ravenDbService, supervisorService);
        Application.Run(mainWindow);

        Logger.Info("Main window closed, stopping services");
        monitors.Cancel();
    }
}
