/*
 * Each test gets a fresh top-most borderless form of one colour around the capture region, since
 * xUnit builds the class per test. It drives ScreenCapture through IScreenCapture and decodes the
 * streams: the recording's loop extension, size, frame count, delay and pixels, the screenshot's
 * size at a scale, and whether the cursor was drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Gifster.Tests
{
    /// <summary>
    /// Captures a borderless window of one plain colour placed on the screen (run under Xvfb)
    /// </summary>
    public class ScreenCaptureTests : IDisposable
    {
        static readonly Color Plain = Color.FromArgb(30, 144, 255);
        /// <summary>
        /// The form at 50,50 with size 400 by 300 covers this region, so at scale 1 every captured
        /// pixel should be the plain colour.
        /// </summary>
        readonly Rectangle _region = new Rectangle(100, 100, 120, 80);
        readonly Form _form;

        public ScreenCaptureTests()
        {
            _form = new Form
            {
                FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.Manual, BackColor = Plain,
                Bounds = new Rectangle(50, 50, 400, 300), TopMost = true, ShowInTaskbar = false
            };
            _form.Show();
            // Pumping messages lets the form paint before anything is captured.
            Pump(500);
        }

        public void Dispose()
        {
            _form.Dispose();
        }

        static void Pump(int milliseconds)
        {
            var until = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < until)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        static void AssertPlain(Bitmap image, int x, int y)
        {
            var c = image.GetPixel(x, y);
            // Each channel may differ by up to 23, which leaves room for JPEG and GIF colour loss.
            Assert.True(Math.Abs(c.R - Plain.R) < 24 && Math.Abs(c.G - Plain.G) < 24 && Math.Abs(c.B - Plain.B) < 24, c.ToString());
        }

        Bitmap Screenshot(double scale, bool mouseCursor)
        {
            var settings = new CaptureSettings(_region) { Fps = 5, Scale = scale, CaptureMouseCursor = mouseCursor, ScreenshotStream = new MemoryStream() };
            using (IScreenCapture capture = new ScreenCapture(settings))
                capture.CaptureScreenshot(ImageFormat.Jpeg);
            // ToArray still works on a MemoryStream after it is disposed, as it is here when the
            // capture is disposed.
            var image = new Bitmap(new MemoryStream(((MemoryStream)settings.ScreenshotStream).ToArray()));
            Assert.Equal(ImageFormat.Jpeg, image.RawFormat);
            return image;
        }

        [Fact]
        public void RecordingWritesALoopingGifOfTheRegionAndAThumbnail()
        {
            var settings = new CaptureSettings(_region) { Fps = 5, Scale = 1, CaptureThumb = true, VideoStream = new MemoryStream(), ThumbStream = new MemoryStream() };
            var events = new List<string>();
            using (IScreenCapture capture = new ScreenCapture(settings))
            {
                capture.Started += (s, e) => events.Add("Started");
                capture.Stopping += (s, e) => events.Add("Stopping");
                capture.Stopped += (s, e) => events.Add("Stopped");
                capture.Capture(ImageFormat.Jpeg);
                Pump(1000);
                capture.Stop();
            }
            // Dispose after Stop finds no running thread, so each event fires once.
            Assert.Equal(new[] { "Started", "Stopping", "Stopped" }, events);

            var bytes = ((MemoryStream)settings.VideoStream).ToArray();
            // NETSCAPE2.0 extension with loop count 0: forever
            Assert.True(Encoding.ASCII.GetString(bytes).IndexOf("NETSCAPE2.0\u0003\u0001\0\0\0", StringComparison.Ordinal) > 0);
            using (var gif = new Bitmap(new MemoryStream(bytes)))
            {
                Assert.Equal(ImageFormat.Gif, gif.RawFormat);
                Assert.Equal(_region.Size, gif.Size);
                var frames = gif.GetFrameCount(FrameDimension.Time);
                // At 5 fps a frame is grabbed at the start and then every 200 ms, so about a
                // second of pumping gives five or six; the range absorbs timing slack.
                Assert.InRange(frames, 3, 8);
                // frame delays, little-endian, in hundredths of a second
                var delays = gif.GetPropertyItem(0x5100).Value;
                // The delay written is 100 / Fps = 100 / 5 = 20 hundredths of a second.
                Assert.Equal(20, BitConverter.ToInt32(delays, 0));
                for (int i = 0; i < frames; i++)
                {
                    gif.SelectActiveFrame(FrameDimension.Time, i);
                    AssertPlain(gif, 60, 40);
                }
            }
            using (var thumb = new Bitmap(new MemoryStream(((MemoryStream)settings.ThumbStream).ToArray())))
                Assert.Equal(ImageFormat.Jpeg, thumb.RawFormat);
        }

        [Fact]
        public void ScreenshotTakesTheRegionTimesTheScale()
        {
            using (var image = Screenshot(2, false))
            {
                // Scale 2 turns the 120 by 80 region into 240 by 160 pixels read from screen
                // 200,200; pixel 120,80 lies at screen 320,280, inside the form.
                Assert.Equal(new Size(240, 160), image.Size);
                AssertPlain(image, 120, 80);
            }
        }

        [Fact]
        public void MouseCursorIsDrawnOnlyWhenAskedFor()
        {
            // The cursor sits 40,30 into the region, so Grab draws the arrow's top-left there;
            // pixel 46,42 is 6 right and 12 below it.
            Cursor.Position = new Point(_region.X + 40, _region.Y + 30);
            Pump(200);
            using (var without = Screenshot(1, false))
                AssertPlain(without, 46, 42);
            // A failing AssertPlain throws TrueException, so this asserts that the drawn cursor
            // changed that pixel.
            using (var with = Screenshot(1, true))
                Assert.Throws<Xunit.Sdk.TrueException>(() => AssertPlain(with, 46, 42));
        }
    }
}
