/*
 * Holds the capture window's position and size for two-way binding and turns them into the capture
 * region. The base constructor calls RestoreSettings, so the bounds come from the saved settings
 * before this constructor sets Main. Closing the window leads to SaveSettings, which writes them
 * back and persists them.
 */
using System.Drawing;
using System.Windows;
using Gifster.Properties;

namespace Gifster.ViewModels
{
    /// <summary>
    /// View model of the see-through window that marks the capture region
    /// </summary>
    public class CaptureWindowViewModel : WindowViewModelBase
    {
        double _left;
        double _top;
        double _width;
        double _height;
        Visibility _visibility = Visibility.Visible;

        public MainWindowViewModel Main { get; }

        public double Left
        {
            get { return _left; }
            // The name passed must match the property's own name, or bound window properties are
            // not updated.
            set { _left = value; RaisePropChanged("Left"); }
        }

        public double Top
        {
            get { return _top; }
            set { _top = value; RaisePropChanged("Top"); }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; RaisePropChanged("Width"); }
        }

        public double Height
        {
            get { return _height; }
            set { _height = value; RaisePropChanged("Height"); }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set { _visibility = value; RaisePropChanged("Visibility"); }
        }

        /// <summary>
        /// Capture region, in window units
        /// </summary>
        public Rectangle Region
        {
            // Each value is truncated toward zero, so Left 400.7 and Width 399.5 give X 400 and
            // Width 399; ScreenCapture later multiplies these by the scale.
            get { return new Rectangle((int)Left, (int)Top, (int)Width, (int)Height); }
        }

        internal override void RestoreSettings()
        {
            Left = Settings.Default.CaptureLeft;
            Top = Settings.Default.CaptureTop;
            Width = Settings.Default.CaptureWidth;
            Height = Settings.Default.CaptureHeight;
        }

        internal override void SaveSettings()
        {
            Settings.Default.CaptureLeft = Left;
            Settings.Default.CaptureTop = Top;
            Settings.Default.CaptureWidth = Width;
            Settings.Default.CaptureHeight = Height;

            // Without Save the values written above stay in memory and are lost at exit.
            Settings.Default.Save();
        }

        /// <summary>
        /// Main is still null while the base constructor runs RestoreSettings, so that method must
        /// not use it.
        /// </summary>
        public CaptureWindowViewModel(MainWindowViewModel main) : base()
        {
            Main = main;
        }
    }
}
