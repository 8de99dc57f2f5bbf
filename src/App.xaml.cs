using System.Windows;
using Gifster.ViewModels;
using Gifster.Views;

namespace Gifster
{
    public partial class App : Application
    {
        /// <summary>
        /// Shows the main window, created first so closing it ends the program, then the region window
        /// </summary>
        void OnStartup(object sender, StartupEventArgs e)
        {
            var viewModel = new MainWindowViewModel();
            var main = new MainWindow { DataContext = viewModel };
            var capture = new CaptureWindow { DataContext = viewModel.Capture };
            main.Closed += (s, a) => capture.Close();
            main.Show();
            capture.Show();
        }
    }
}
