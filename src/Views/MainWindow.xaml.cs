/*
 * Closing this window calls its view model's Close, which saves that view model's settings.
 */
using System.Windows;
using Gifster.ViewModels;

namespace Gifster.Views
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            Closed += (s, e) => ((WindowViewModelBase)DataContext).Close();
        }
    }
}
