/*
 * Hosts a WPF view inside a WinForms user control through an ElementHost, and builds the view's
 * state, commands and view model only once services are handed in. SetDependencies creates one
 * state object that the commands and the view model share, turns view-model events into a Yes/No
 * message box and into this control's own events, and then attaches the view to the host. Until
 * SetDependencies has run, InstallAllowedVersion and HideLoadingOverlay do nothing because their
 * fields are still null.
 */
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.WPF.Views;
using DRADEREX.Eclipse.Toolbox.WPF.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace DRADEREX.Eclipse.Toolbox
{
    public class EclipseProComponentWPF : UserControl
    {
        private ElementHost? _elementHost;
        private EclipseProView? _wpfView;
        private EclipseProViewModel? _viewModel;
        private IEclipseProState? _state;
        private IEclipseProCommands? _commands;

        public event Action<bool>? OnInstallStatusChanged;
        public event Action? OnInstallButtonClicked;

        public EclipseProComponentWPF()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds only the empty host, docked to fill the control; the WPF view is attached later
        /// by SetDependencies. Layout is suspended while the host is added.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();

            _elementHost = new ElementHost
            {
                Dock = DockStyle.Fill,
                BackColor = System.Drawing.Color.White,
                Name = "elementHost1"
            };

            Controls.Add(_elementHost);
            Name = "EclipseProComponentWPF";
            MinimumSize = new System.Drawing.Size(600, 150);

            ResumeLayout(false);
        }

        public void SetDependencies(VersionService versionService,
            EclipseProService eclipseProService,
            RavenDbService ravenDbService,
            EclipseClassicService eclipseClassicService)
        {
            _state = new EclipseProState();
            // The commands share this state instance with the view model.
            _commands = new EclipseProCommands(eclipseProService, ravenDbService, eclipseClassicService, versionService, _state);
            _viewModel = new EclipseProViewModel(_state, _commands);

            // Wire up ViewModel events to component events
            _viewModel.OnInstallComplete += () => OnInstallStatusChanged?.Invoke(_state.IsProServerInstalled);
            // The handler's return value is the confirmation: only a Yes answer gives true.
            _viewModel.OnConfirmUninstall += componentName =>
            {
                var result = MessageBox.Show(
                    $"Are you sure you want to uninstall {componentName}?",
                    "Confirm Uninstall",
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Warning);
                return result == DialogResult.Yes;
            };

            // Forward the install classic requested event from the ViewModel to the component
            _viewModel.OnInstallClassicRequested += () => OnInstallButtonClicked?.Invoke();

            _wpfView = new EclipseProView { DataContext = _viewModel };
            // The null-forgiving operator relies on the constructor having already created the
            // host.
            _elementHost!.Child = _wpfView;
        }

        /// <summary>
        /// Initialize the component - called after elementHost is created and sized
        /// </summary>
        public async Task Initialize()
        {
            // Pro setup happens via SetDependencies
            await Task.CompletedTask;
        }

        /// <summary>
        /// Install or update to the allowed version (triggered by main window Update button)
        /// </summary>
        public async Task InstallAllowedVersion()
        {
            // Comparing with true makes a missing view model or command count as not executable.
            // Execute is synchronous, so the returned task finishes when Execute returns.
            if (_viewModel?.InstallCommand?.CanExecute(null) == true)
            {
                _viewModel.InstallCommand.Execute(null);
            }
        }

        /// <summary>
        /// Hide the loading overlay after initialization is complete
        /// </summary>
        public void HideLoadingOverlay()
        {
            // Before SetDependencies there is no state, so the call is skipped.
            if (_state != null)
            {
                _state.ShowLoadingOverlay = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Only on explicit disposal: the view model is released first, then the host that
                // holds the view.
                _viewModel?.Dispose();
                _elementHost?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
