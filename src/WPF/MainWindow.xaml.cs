using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using DRADEREX.Eclipse.Toolbox.WPF.ViewModels;
using DRADEREX.Eclipse.Toolbox.WPF.Views;
using DRADEREX.Eclipse.Toolbox.Services;
using System.Diagnostics;
using DRADEREX.Eclipse.Toolbox.Models;

namespace DRADEREX.Eclipse.Toolbox.WPF
{
    public static class DebugHelper
    {
        public static bool IsDebugBuild
        {
            get
            {
#if DEBUG
                return true;
#else
                        return false;
#endif
            }
        }
    }

    public partial class MainWindow : Window
    {
        private MainWindowViewModel _viewModel;
        private EclipseClassicView _classicView;
        private EclipseProView _proView;
        private SupervisorView _supervisorView;

        public MainWindow()
        {
            InitializeComponent();

            // Debug/Mock Data buttons are always hidden now
            DebugButton.Visibility = Visibility.Collapsed;
            MockDataButton.Visibility = Visibility.Collapsed;
        }

        public void Initialize(
            VersionService versionService,
            EclipseClassicService classicService,
            EclipseProService proService,
            RavenDbService ravenService,
            SupervisorService supervisorService)
        {
            _viewModel = new MainWindowViewModel(
                versionService,
                classicService,
                proService,
                ravenService,
                supervisorService);

            DataContext = _viewModel;

            CreateComponentViews();

            _ = _viewModel.InitializeAsync().ConfigureAwait(false);
        }

        private void CreateComponentViews()
        {
            // Create and add Eclipse Classic view
            _classicView = new EclipseClassicView
            {
                DataContext = _viewModel.ClassicViewModel
            };
            AddComponentCard("Eclipse Classic", _classicView);

            // Create and add Eclipse Pro view
            _proView = new EclipseProView
            {
                DataContext = _viewModel.ProViewModel
            };
            AddComponentCard("Eclipse Pro", _proView);
            
            // Create and add Supervisor view
            _supervisorView = new SupervisorView
            {
                DataContext = _viewModel.SupervisorViewModel
            };
            AddComponentCard("Eclipse Pro Supervisor", _supervisorView);
        }

        private void AddComponentCard(string title, UIElement content)
        {
            var border = new Border
            {
                Style = FindResource("ComponentCardStyle") as Style
            };

            var mainGrid = new Grid();
            mainGrid.Children.Add(content);
            border.Child = mainGrid;

            ComponentPanel.Children.Add(border);
        }

        public void ShowError(string message)
        {
            _viewModel?.SetError(message);
        }

        public void ShowMessage(string message)
        {
            _viewModel?.SetStatusMessage(message);
        }

        private void DebugButton_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel != null)
            {
                var debugWindow = new StateDebugWindow
                {
                    Owner = this
                };
                debugWindow.SetStates(
                    _viewModel.ClassicViewModel.State as EclipseClassicState,
                    _viewModel.ProViewModel.State as EclipseProState,
                    _viewModel.SupervisorViewModel.State as SupervisorState
                );
                debugWindow.Show();
            }
        }

        private void MockDataButton_Click(object sender, RoutedEventArgs e)
        {
            var mockDataWindow = new MockDataWindow
            {
                Owner = this
            };
            mockDataWindow.Show();
        }

        private void StatusBar_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Only handle clicks when showing debug status message
            if (_viewModel?.IsDebugStatusMessage == true)
            {
                try
                {
                    // Get the debug folder path
                    string debugFolder = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                        "DRADEREX Controls",
                        "DRADEREX.Eclipse.Toolbox",
                        "debug");

                    // Check if folder exists
                    if (Directory.Exists(debugFolder))
                    {
                        // Open the folder in Windows Explorer
                        Process.Start("explorer.exe", debugFolder);
                    }
                }
                catch (Exception ex)
                {
                    _viewModel.SetError($"Failed to open debug folder: {ex.Message}");
                }
            }
        }
    }
}
