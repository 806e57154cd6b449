/*
 * Hosts a WPF view inside a Windows Forms user control. The constructor only creates a docked
 * ElementHost. SetDependencies builds the state, commands and view model, forwards the view
 * model's install-complete notification through this control's event, and puts the view into the
 * host. Until SetDependencies has run, the install methods do nothing.
 */
using DRADEREX.Eclipse.Toolbox.Commands;
using DRADEREX.Eclipse.Toolbox.Models;
using DRADEREX.Eclipse.Toolbox.Services;
using DRADEREX.Eclipse.Toolbox.WPF.ViewModels;
using DRADEREX.Eclipse.Toolbox.WPF.Views;
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms.Integration;

namespace DRADEREX.Eclipse.Toolbox
{
    public class EclipseClassicComponentWPF : System.Windows.Forms.UserControl
    {
        private ElementHost _elementHost;
        private EclipseClassicView _wpfView;
        private EclipseClassicViewModel _viewModel;

        private IEclipseClassicState _state;
        private IEclipseClassicCommands _commands;

        public EclipseClassicComponentWPF()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            _elementHost = new ElementHost
            {
                Dock = System.Windows.Forms.DockStyle.Fill,
                BackColor = Color.White,
                Name = "elementHost1"
            };

            Controls.Add(_elementHost);
            Name = "EclipseClassicComponentWPF";
            MinimumSize = new System.Drawing.Size(600, 150);

            ResumeLayout(false);
        }

        /// <summary>
        /// Setup required dependencies and inject services
        /// </summary>
        public void SetDependencies(
            VersionService versionService,
            EclipseClassicService service)
        {
            // Create MVVM components
            _state = new EclipseClassicState();
            // The commands and the view model get the same state instance, so changes the commands
            // make are seen by the view model.
            _commands = new EclipseClassicCommands(service, versionService, _state);
            _viewModel = new EclipseClassicViewModel(_state, _commands);

            // Forward InstallComplete event
            _viewModel.OnInstallComplete += () => OnInstallComplete?.Invoke();

            // Create and configure WPF view
            _wpfView = new EclipseClassicView
            {
                DataContext = _viewModel
            };

            // The host stays empty until this assignment shows the view.
            _elementHost.Child = _wpfView;
        }

        /// <summary>
        /// Event raised when installation completes
        /// </summary>
        public event Action OnInstallComplete;

        /// <summary>
        /// Run the install command if it can execute
        /// </summary>
        public async Task InstallLatest()
        {
            // The null-conditional chain makes this test false while _viewModel is still null, so
            // calling before SetDependencies quietly does nothing.
            if (_viewModel?.InstallCommand?.CanExecute(null) == true)
            {
                _viewModel.InstallCommand.Execute(null);
            }
        }

        /// <summary>
        /// Uses the same guard and the same install command as InstallLatest.
        /// </summary>
        public async Task UpdateAsync()
        {
            if (_viewModel?.InstallCommand?.CanExecute(null) == true)
            {
                _viewModel.InstallCommand.Execute(null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _viewModel is null here if SetDependencies never ran, so the null-conditional
                // skips it.
                _viewModel?.Dispose();
                _elementHost?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
