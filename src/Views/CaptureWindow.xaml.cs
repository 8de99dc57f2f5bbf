using System.Windows;
using System.Windows.Input;
using Gifster.ViewModels;

namespace Gifster.Views
{
    /// <summary>
    /// See-through window whose frame marks the capture region; drag it to move, resize it by its grip
    /// </summary>
    public partial class CaptureWindow : Window
    {
        public CaptureWindow()
        {
            InitializeComponent();
            Closed += (s, e) => ((WindowViewModelBase)DataContext).Close();
        }

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
