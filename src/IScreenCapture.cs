using System;
using System.Drawing.Imaging;

namespace Gifster
{
    /// <summary>
    /// Interface for ScreenCapture
    /// </summary>
    public interface IScreenCapture : IDisposable
    {
        #region Events
        /// <summary>
        /// Started
        /// </summary>
        event EventHandler Started;

        /// <summary>
        /// Stopping
        /// </summary>
        event EventHandler Stopping;

        /// <summary>
        /// Stopped
        /// </summary>
        event EventHandler Stopped;
        #endregion

        #region Methods

        /// <summary>
        /// Setup capture parameters
        /// </summary>
        /// <param name="settings">Capture settings in CaptureSettings</param>
        void Setup(CaptureSettings settings);

        /// <summary>
        /// Start capture in seperate thread
        /// </summary>
        /// <param name="format">Image format of the captured frames</param>
        void Capture(ImageFormat format);

        /// <summary>
        /// Captures one image of the region in the given format, written to the screenshot stream
        /// from settings.
        /// </summary>
        void CaptureScreenshot(ImageFormat format);

        /// <summary>
        /// Stop capture
        /// </summary>
        void Stop();
        #endregion
    }
}
