/*
 * Main form that ties the child install components to a shared MainWindowState and a
 * MainWindowCommands object. SetDependencies must run before the form loads, because OnLoad reads
 * the state. The commands receive delegates that call each child component's install method, so
 * the Update button can drive all of them through UpdateAllAsync. State changes come back through
 * OnStatePropertyChanged, which moves onto the UI thread and updates the error label and the
 * Update button. Pro component events are wired when the form is first shown; classic component
 * events are wired on load.
 */
using DRADEREX.Eclipse.Toolbox;
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.Utility;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace DRADEREX.Eclipse.Toolbox
{
    public partial class MainWindow : Form
    {
        /// <summary>
        /// Static, so every MainWindow instance writes through the same logger.
        /// </summary>
        private static readonly IToolboxLogger Logger = new Logger(typeof(MainWindow));

        // Services
        private EclipseClassicService _classicService;
        private EclipseProService _proService;
        private SupervisorService _supervisorService;

        // State and Commands
        private IMainWindowState _state;
        private IMainWindowCommands _commands;

        public MainWindow()
        {
            Logger.Info("Initializing main window");
            this.InitializeComponent();

            // The handler is an async lambda, so SetupProServices runs after the form first
            // appears and catches its own exceptions.
            this.Shown += async (sender, e) => {
                await SetupProServices();
            };
        }

        /// <summary>
        /// The lambdas passed to the commands call into the designer-created child controls, so
        /// those controls must already exist. The constructor's InitializeComponent ensures that.
        /// </summary>
        public void SetDependencies(VersionService versionService,
                                    EclipseClassicService service,
                                    EclipseProService eclipseProService,
                                    RavenDbService ravenDbService,
                                    SupervisorService supervisorService)
        {
            _classicService = service;
            _proService = eclipseProService;
            _supervisorService = supervisorService;

            // Initialize state and commands
            _state = new MainWindowState();
            // The handler is subscribed before the commands are built, so any state change the
            // commands make reaches the form.
            _state.PropertyChanged += OnStatePropertyChanged;
            _commands = new MainWindowCommands(
                service,
                eclipseProService,
                ravenDbService,
                supervisorService,
                versionService,
                _state,
                MoveComponentHandler,  // Pass as action not navigation
                () => eclipseClassicComponent.InstallLatest(),
                () => eclipseProComponent.InstallAllowedVersion(),
                () => supervisorComponent.InstallOrUpdateAsync()
            );

            // Set dependencies in child components
            eclipseClassicComponent.SetDependencies(versionService, service);
            eclipseProComponent.SetDependencies(versionService, eclipseProService, ravenDbService, service);
            supervisorComponent.SetDependencies(versionService, supervisorService);
        }

        private void OnStatePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Invoke is synchronous, so a background caller waits until the UI thread has applied
            // the change.
            if (this.InvokeRequired)
            {
                this.Invoke(() => OnStatePropertyChanged(sender, e));
                return;
            }

            // nameof gives only the bare property name, such as "ErrorMessage", which matches
            // PropertyName.
            switch (e.PropertyName)
            {
                case nameof(_state.ErrorMessage):
                    // A null or empty message is ignored, so clearing ErrorMessage does not hide
                    // the label.
                    if (!string.IsNullOrEmpty(_state.ErrorMessage))
                    {
                        ShowError(_state.ErrorMessage);
                    }
                    break;

                case nameof(_state.DisplayMessage):
                    if (!string.IsNullOrEmpty(_state.DisplayMessage))
                    {
                        PresentDisplayMessageIfThereIsOne();
                    }
                    break;

                case nameof(_state.ShowUpdateButton):
                    btnUpdateAll.Visible = _state.ShowUpdateButton;
                    break;

                case nameof(_state.UpdateButtonText):
                    btnUpdateAll.Text = _state.UpdateButtonText;
                    break;
            }
        }

        private void MoveComponentHandler(string action)
        {
        }

        /// <summary>
        /// Any display message already in the state is shown before base.OnLoad raises the Load
        /// event.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            PresentDisplayMessageIfThereIsOne();
            SetupClassicService();
            base.OnLoad(e);
        }

        private void PresentDisplayMessageIfThereIsOne()
        {
            if (!string.IsNullOrEmpty(_state.DisplayMessage))
            {
                ShowError(_state.DisplayMessage);
            }
        }

        private void SetupClassicService()
        {
            try
            {
                Logger.Info("Setting up Eclipse Classic Service");
                eclipseClassicComponent.OnInstallComplete += () =>
                {
                    Logger.Info("Eclipse Classic install complete");
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ShowError(ex);
            }
        }

        /// <summary>
        /// Order: subscribe to the pro component events, initialize the component, hide its loading
        /// overlay, then subscribe to the supervisor event.
        /// </summary>
        private async Task SetupProServices()
        {
            try
            {
                Logger.Info("Setting up Eclipse Pro Service");

                // Wire up component events to command execution
                eclipseProComponent.OnInstallButtonClicked += async () =>
                {
                    // Runs the initial pro install through the shared commands object.
                    await _commands.InstallProInitialAsync();
                };

                eclipseProComponent.OnInstallStatusChanged += (isInstalled) =>
                {
                    Logger.Info($"Eclipse Pro install status changed to {isInstalled}");
                };

                // Initialize the component
                await eclipseProComponent.Initialize();

                // Hide loading overlay - all initialization is complete
                eclipseProComponent.HideLoadingOverlay();

                // Setup supervisor events
                supervisorComponent.OnInstallComplete += () =>
                {
                    Logger.Info("Supervisor install complete");
                };
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ShowError(ex);
            }
        }

        /// <summary>
        /// The handler is async void because WinForms event handlers must return void.
        /// </summary>
        private async void btnUpdateAll_Click(object sender, EventArgs e)
        {
            await _commands.UpdateAllAsync();
        }

        private void ShowError(Exception ex)
        {
            // Nested exception messages are combined into one string for the label.
            ShowError(ex.CombineAllExceptionMessages());
        }

        private void ShowError(string message)
        {
            // A height of 0 means no height limit. Together with AutoSize, this lets long text
            // wrap at 520 pixels and grow downward instead of widening the label.
            lblErrors.MaximumSize = new System.Drawing.Size(520, 0);
            lblErrors.Text = message;
            lblErrors.Visible = true;
            lblErrors.AutoSize = true;
        }
    }
}
