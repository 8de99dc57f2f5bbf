using System.Drawing;
using System.IO;

namespace Gifster
{
    /// <summary>
    /// What a ScreenCapture takes from the screen and where it writes it
    /// </summary>
    public class CaptureSettings
    {
        /// <summary>
        /// Capture region, in window units
        /// </summary>
        public Rectangle Region { get; set; }

        public int Fps { get; set; }

        /// <summary>
        /// Screen scale factor: window units to pixels
        /// </summary>
        public double Scale { get; set; }

        public bool CaptureMouseCursor { get; set; }

        public bool CaptureThumb { get; set; }

        /// <summary>
        /// Animated GIF output
        /// </summary>
        public Stream VideoStream { get; set; }

        /// <summary>
        /// JPEG of the first frame, with CaptureThumb
        /// </summary>
        public Stream ThumbStream { get; set; }

        public Stream ScreenshotStream { get; set; }

        public CaptureSettings(Rectangle region)
        {
            Region = region;
        }
    }
}
