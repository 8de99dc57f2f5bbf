/*
 * Records a chosen screen region to a GIF file or saves one JPEG screenshot of it, and keeps the
 * user's options in application settings. Commands bound from the view run StartCapture,
 * CaptureScreenshot, StopCapture and the folder helpers on thread-pool threads through Command.
 * StartCapture builds a CaptureSettings from the capture window's region and the current options,
 * opens output streams named by timestamp, and hands them to a ScreenCapture that runs until
 * StopCapture stops and disposes it. The Recording flag, the ScreenCapture field and the Timer are
 * shared by the start and stop paths and by the timer's Elapsed handler, which shows elapsed time
 * only while Recording is true.
 */
using WF = System.Windows.Forms;

using System;
using System.Windows;
using System.Collections.Generic;
using System.Timers;
using System.Windows.Threading;

using Gifster.Input;

using MainWindowResources = Gifster.Resources.MainWindow;
using System.Windows.Interop;
using System.Windows.Forms;

using System.IO;
using System.Threading;
using System.Drawing.Imaging;
using Gifster.Properties;

namespace Gifster.ViewModels
{
    public class MainWindowViewModel : WindowViewModelBase
    {
        /// <summary>
        /// Text the timer display shows when no recording is running; set at construction and again
        /// on stop.
        /// </summary>
        const string TIMER_TEXT = "00:00:00";

        /// <summary>
        /// Defaults used until RestoreSettings overwrites them with saved values.
        /// </summary>
        int _fps = 5;
        double _scale = 1d;

        bool _recording = false;
        bool _captureMouseCursor;
        bool _captureThumb;
        string _outputFolder;
        string _timerText;
        double _left;
        double _top;

        /// <summary>
        /// Frame-rate choices for the combo box; each pairs a resource display string with the
        /// value that is stored in Fps.
        /// </summary>
        List<ComboBoxPairs<int>> _fpsValues = new List<ComboBoxPairs<int>>()
        {
            new ComboBoxPairs<int>(MainWindowResources.FPS1,1),
            new ComboBoxPairs<int>(MainWindowResources.FPS2,2),
            new ComboBoxPairs<int>(MainWindowResources.FPS3,3),
            new ComboBoxPairs<int>(MainWindowResources.FPS5,5),
            new ComboBoxPairs<int>(MainWindowResources.FPS10,10),
            new ComboBoxPairs<int>(MainWindowResources.FPS15,15)
        };

        /// <summary>
        /// Scale choices from 1 to 3 in steps of 0.5; the selected value is copied into
        /// CaptureSettings.Scale when a capture starts.
        /// </summary>
        List<ComboBoxPairs<double>> _scaleValues = new List<ComboBoxPairs<double>>()
        {
            new ComboBoxPairs<double>(MainWindowResources.x1,1d),
            new ComboBoxPairs<double>(MainWindowResources.x15,1.5d),
            new ComboBoxPairs<double>(MainWindowResources.x2,2d),
            new ComboBoxPairs<double>(MainWindowResources.x25,2.5d),
            new ComboBoxPairs<double>(MainWindowResources.x3,3d)
        };       

        #region Properties

        System.Timers.Timer Timer { get; set; }


        DispatcherTimer CaptureTimer { get; set; }

        /// <summary>
        /// Moment the recording began; the Elapsed handler shows the current time minus this value.
        /// </summary>
        DateTime TimerDate { get; set; }

        /// <summary>
        /// Holds the running capture only between StartCapture and StopCapture; StopCapture sets it
        /// back to null.
        /// </summary>
        IScreenCapture ScreenCapture { get; set; }
        public Command StartCommand { get; set; }

        public Command ScreenshotCommand { get; set; }
        public Command StopCommand { get; set; }


        public Command OpenSelectOutputFolderCommand { get; set; }

        public Command OpenRecentFileCommand { get; set; }

        /// <summary>
        /// Full path of the last file written by a recording or a screenshot; OpenRecentFile
        /// highlights it in Explorer, or opens OutputFolder while it is still null.
        /// </summary>
        public string Recent { get; set; }

        /// <summary>
        /// Capture window view model
        /// </summary>
        public CaptureWindowViewModel Capture { get; set; }

        /// <summary>
        /// Window title
        /// </summary>
        public string Title { get { return MainWindowResources.Title; } }

        /// <summary>
        /// Current Frames per second
        /// </summary>
        public int Fps
        {
            get { return _fps; }
            set { _fps = value; RaisePropChanged("Fps"); }
        }

        /// <summary>
        /// Current capture scale
        /// </summary>
        public double Scale
        {
            get { return _scale; }
            set { _scale = value; RaisePropChanged("Scale"); }
        }

        /// <summary>
        /// Output folder
        /// </summary>
        public string OutputFolder
        {
            get { return _outputFolder; }
            set { _outputFolder = value; RaisePropChanged("OutputFolder"); }
        }

        /// <summary>
        /// Elapsed recording time for the view, formatted as hh:mm:ss.
        /// </summary>
        public string TimerText
        {
            get { return _timerText; }
            set { _timerText = value; RaisePropChanged("TimerText"); }
        }

        /// <summary>
        /// Set at the start of a recording and cleared by StopCapture; StartCapture uses it to
        /// toggle, and Close and StopCommand check it so a stop runs only while recording.
        /// </summary>
        public bool Recording
        {
            get { return _recording; }
            set { _recording = value; RaisePropChanged("Recording"); }
        }

        public bool CaptureMouseCursor
        {
            get { return _captureMouseCursor; }
            set { _captureMouseCursor = value; RaisePropChanged("CaptureMouseCursor"); }
        }

        public bool CaptureThumb
        {
            get { return _captureThumb; }
            set { _captureThumb = value; RaisePropChanged("CaptureThumb"); }
        }

        /// <summary>
        /// Window position, saved and restored as MainLeft and MainTop.
        /// </summary>
        public double Left
        {
            get { return _left; }
            set { _left = value; RaisePropChanged("Left"); }
        }

        public double Top
        {
            get { return _top; }
            set { _top = value; RaisePropChanged("Top"); }
        }

        /// <summary>
		/// View of Frames per second values
		/// </summary>
		public List<ComboBoxPairs<int>> FpsValues
        {
            get
            {
                return _fpsValues;
            }
        }

        /// <summary>
        /// View of selectable screen scale
        /// </summary>
        public List<ComboBoxPairs<double>> ScaleValues
        {
            get
            {
                return _scaleValues;
            } 
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each setter raises PropertyChanged, so bound controls show the restored values.
        /// </summary>
        internal override void RestoreSettings()
        {
            Fps = Settings.Default.Fps;
            Scale = Settings.Default.Scale;
            OutputFolder = Settings.Default.OutputFolder;

            CaptureMouseCursor = Settings.Default.CaptureMouseCursor;
            CaptureThumb = Settings.Default.CaptureThumb;

            Left = Settings.Default.MainLeft;
            Top = Settings.Default.MainTop;
        }

        /// <summary>
        /// Save parameters to user settings
        /// </summary>
        internal override void SaveSettings()
        {
            Settings.Default.Fps = Fps;
            Settings.Default.Scale = Scale;
            Settings.Default.OutputFolder = OutputFolder;

            Settings.Default.CaptureMouseCursor = CaptureMouseCursor;
            Settings.Default.CaptureThumb = CaptureThumb;

            Settings.Default.MainLeft = Left;
            Settings.Default.MainTop = Top;

            // Without Save the assignments above are kept only in memory and are not persisted.
            Settings.Default.Save();
        }

        void OpenRecentFile()
        {
            // With a recent file, Explorer gets the argument "/select, " plus the path, e.g.
            // "/select, D:\out\name.gif", so that file is highlighted.
            System.Diagnostics.Process.Start("explorer.exe", Recent != null ? "/select, " + Recent : OutputFolder);
        }

        /// <summary>
        /// Opens up selecting folder with file explorer GUI
        /// Saves it in user settings
        /// </summary>
        void OpenSelectOutputFolder()
        {
            // Commands run on a thread-pool thread, so the dialog is shown on the UI thread
            // through the dispatcher; Invoke blocks until it closes, and Cancel leaves
            // OutputFolder unchanged.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                FolderBrowserDialog dlg = new FolderBrowserDialog() { SelectedPath = OutputFolder };
                if (dlg.ShowDialog() == WF.DialogResult.OK)
                    OutputFolder = dlg.SelectedPath;
            });
        }

        /// <summary>
        /// Starts capture thread if not recording
        /// Otherwise stops recording
        /// </summary>
        void StartCapture()
        {
            // A start command issued while recording acts as a stop, so StartCommand works as a
            // toggle.
            if (Recording == false)
            {
                Recording = true;
                // The capture window stays hidden for the whole recording; StopCapture makes it
                // visible again.
                Capture.Visibility = Visibility.Hidden;

                // Options are copied once here, so changing them during a recording does not
                // affect the running capture.
                CaptureSettings settings = new CaptureSettings(Capture.Region) { Fps = Fps, CaptureThumb = CaptureThumb, CaptureMouseCursor = CaptureMouseCursor, Scale = Scale };

                // The timestamp goes down to the millisecond, so each capture gets its own name.
                var now = DateTime.Now.ToString("MM-dd-yy-HH-mm-ss-fff");
                // E.g. OutputFolder "D:\out" gives the base path "D:\out\<timestamp>", to which
                // ".gif" and ".jpg" are appended.
                var path = string.Format("{0}\\{1}", OutputFolder, now);
                // FileMode.Create replaces any existing file of that name; Recent is assigned the
                // .gif path within the same expression.
                settings.VideoStream = new FileStream(Recent = (path + ".gif"), FileMode.Create);

                // The thumbnail shares the recording's base name and is opened only when the
                // option is on.
                if (settings.CaptureThumb)
                    settings.ThumbStream = new FileStream(path + ".jpg", FileMode.Create);

                ScreenCapture = new ScreenCapture(settings);

                Thread.Sleep(50);

                // TimerDate is taken after Capture returns, so the displayed time counts from the
                // start of capture.
                ScreenCapture.Capture(ImageFormat.Jpeg);
                TimerDate = DateTime.Now;
                Timer.Start();
            }
            else
            {
                StopCapture();
            }
        }

        /// <summary>
        /// Captures a single screenshot of the capture region
        /// </summary>
        void CaptureScreenshot()
        {
            // No Recording check here; the capture window is hidden for the shot and set visible
            // again at the end.
            Capture.Visibility = Visibility.Hidden;

            CaptureSettings settings = new CaptureSettings(Capture.Region) { Fps = Fps, CaptureThumb = CaptureThumb, CaptureMouseCursor = CaptureMouseCursor, Scale = Scale };

            var now = DateTime.Now.ToString("MM-dd-yy-HH-mm-ss-fff");
            var path = string.Format("{0}\\{1}", OutputFolder, now);
            // The screenshot stream is named like a recording's, with .jpg, and becomes the new
            // Recent file.
            settings.ScreenshotStream = new FileStream(Recent = (path + ".jpg"), FileMode.Create);

            // The using block disposes the capture right after the single frame is taken.
            using (IScreenCapture capture = new ScreenCapture(settings))
            {
                Thread.Sleep(50);

                capture.CaptureScreenshot(ImageFormat.Jpeg);
            }
            Capture.Visibility = Visibility.Visible;
        }

        /// <summary>
		/// Dispose object resources (stop capturing)
		/// </summary>
        void StopCapture()
        {
            Recording = false;
            Capture.Visibility = Visibility.Visible;

            // Stop runs before Dispose, and the field is then cleared so a later start builds a
            // new capture; callers call this only while recording.
            ScreenCapture.Stop();
            ScreenCapture.Dispose();
            ScreenCapture = null;

            // Stopping the timer does not cancel an Elapsed already running on a pool thread,
            // which is why the reset below is locked.
            Timer.Stop();
            // Resets the display to zero time; the lock and the Recording check keep an Elapsed
            // already queued from overwriting it.
            lock (Timer)
                TimerText = TIMER_TEXT;
        }

        /// <summary>
        /// Close window button
        /// </summary>
        public override void Close()
        {
            // Stops and disposes an active capture before the window closes.
            if (Recording)
                StopCapture();

            base.Close();
        }

        /// <summary>
        /// View model constructor
        /// </summary>
        public MainWindowViewModel() : base()
        {

            // The interval is 1 millisecond, so Elapsed fires far more often than the
            // seconds-resolution display changes.
            Timer = new System.Timers.Timer(1);
            Capture = new CaptureWindowViewModel(this);

            // Every command's CanExecute returns true; state is handled inside the actions
            // instead, by StartCapture's toggle and StopCommand's Recording check.
            StartCommand = new Command(x =>
            {
                StartCapture();
            }, x => true);

            ScreenshotCommand = new Command(x =>
            {
                CaptureScreenshot();
            }, x => true);

            StopCommand = new Command(x =>
            {
                if (Recording)
                    StopCapture();
            }, x => true);

            OpenSelectOutputFolderCommand = new Command(x =>
            {
                OpenSelectOutputFolder();
            }, x => true);

            OpenRecentFileCommand = new Command(x =>
            {
                OpenRecentFile();
            }, x => true);


            // The base constructor has already restored the settings, so this fills in the default
            // folder only when the saved one is empty.
            if (string.IsNullOrEmpty(OutputFolder))
            {
                // E.g. a Personal folder of "C:\Users\name\Documents" gives
                // "C:\Users\name\Documents\Gifster", which is created if it does not exist.
                OutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\Gifster";
                if (!Directory.Exists(OutputFolder))
                    Directory.CreateDirectory(OutputFolder);
            }

            TimerText = TIMER_TEXT;

            // The handler locks the same Timer object as StopCapture and skips updates once
            // Recording is false; e.g. 75 seconds after TimerDate it shows "00:01:15".
            Timer.Elapsed += (s, e) =>
            {
                lock (Timer)
                    if (Recording)
                        TimerText = DateTime.Now.Subtract(TimerDate).ToString(@"hh\:mm\:ss");
            };       
        }
        #endregion
    }
}
