using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Gifster
{
    /// <summary>
    /// Records the region of the settings into a looping animated GIF, or takes one screenshot of it
    /// </summary>
    public class ScreenCapture : IScreenCapture
    {
        CaptureSettings _settings;
        Thread _thread;
        readonly ManualResetEvent _stop = new ManualResetEvent(false);
        readonly List<byte[]> _frames = new List<byte[]>();

        public event EventHandler Started;
        public event EventHandler Stopping;
        public event EventHandler Stopped;

        /// <summary>
        /// Area taken from the screen, in pixels
        /// </summary>
        Rectangle Area
        {
            get
            {
                var r = _settings.Region;
                var s = _settings.Scale;
                return new Rectangle((int)(r.X * s), (int)(r.Y * s), (int)(r.Width * s), (int)(r.Height * s));
            }
        }

        public ScreenCapture(CaptureSettings settings)
        {
            Setup(settings);
        }

        public void Setup(CaptureSettings settings)
        {
            _settings = settings;
        }

        public void Capture(ImageFormat format)
        {
            Started?.Invoke(this, EventArgs.Empty);
            _thread = new Thread(() =>
            {
                var clock = Stopwatch.StartNew();
                for (long n = 1; ; n++)
                {
                    using (var frame = Grab())
                    using (var stream = new MemoryStream())
                    {
                        frame.Save(stream, format);
                        _frames.Add(stream.ToArray());
                    }
                    // the next frame is due n/Fps seconds after the start
                    if (_stop.WaitOne((int)Math.Max(0, n * 1000 / _settings.Fps - clock.ElapsedMilliseconds)))
                        break;
                }
            });
            _thread.Start();
        }

        public void CaptureScreenshot(ImageFormat format)
        {
            using (var image = Grab())
                image.Save(_settings.ScreenshotStream, format);
        }

        public void Stop()
        {
            Stopping?.Invoke(this, EventArgs.Empty);
            _stop.Set();
            _thread.Join();
            _thread = null;

            WriteGif(_settings.VideoStream);
            if (_settings.CaptureThumb)
                using (var first = Image.FromStream(new MemoryStream(_frames[0])))
                    first.Save(_settings.ThumbStream, ImageFormat.Jpeg);

            Stopped?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops a capture still running and closes the streams of the settings
        /// </summary>
        public void Dispose()
        {
            if (_thread != null)
                Stop();
            _settings.VideoStream?.Dispose();
            _settings.ThumbStream?.Dispose();
            _settings.ScreenshotStream?.Dispose();
            _stop.Dispose();
        }

        /// <summary>
        /// Copies the area from the screen, with the mouse cursor where the settings ask for it
        /// </summary>
        Bitmap Grab()
        {
            var area = Area;
            var bitmap = new Bitmap(area.Width, area.Height);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.CopyFromScreen(area.Location, Point.Empty, area.Size);
                var position = Cursor.Position;
                if (_settings.CaptureMouseCursor && area.Contains(position))
                {
                    // Mono reports a cursor's size as 0x0
                    var size = Cursors.Arrow.Size.IsEmpty ? SystemInformation.CursorSize : Cursors.Arrow.Size;
                    Cursors.Arrow.DrawStretched(graphics, new Rectangle(position.X - area.X, position.Y - area.Y, size.Width, size.Height));
                }
            }
            return bitmap;
        }

        /// <summary>
        /// Writes the frames as one animated GIF that loops forever. System.Drawing writes no
        /// animated GIF on every platform, so each frame's own single-frame GIF is joined in.
        /// </summary>
        void WriteGif(Stream output)
        {
            var writer = new BinaryWriter(output);
            var area = Area;
            writer.Write(Encoding.ASCII.GetBytes("GIF89a"));
            // logical screen descriptor, with no global colour table
            writer.Write((short)area.Width);
            writer.Write((short)area.Height);
            writer.Write(new byte[3]);
            // NETSCAPE2.0 application extension: loop forever
            writer.Write(new byte[] { 0x21, 0xFF, 11 });
            writer.Write(Encoding.ASCII.GetBytes("NETSCAPE2.0"));
            writer.Write(new byte[] { 3, 1, 0, 0, 0 });

            foreach (var frame in _frames)
            {
                byte[] gif;
                using (var image = Image.FromStream(new MemoryStream(frame)))
                using (var stream = new MemoryStream())
                {
                    image.Save(stream, ImageFormat.Gif);
                    gif = stream.ToArray();
                }
                // graphic control extension with the delay, in hundredths of a second
                writer.Write(new byte[] { 0x21, 0xF9, 4, 0 });
                writer.Write((short)(100 / _settings.Fps));
                writer.Write(new byte[] { 0, 0 });

                // past the header, the logical screen descriptor, its global table and the extensions
                int pos = 13 + TableLength(gif[10]);
                while (gif[pos] == 0x21)
                    pos = SkipSubBlocks(gif, pos + 2);

                // image descriptor, its colour table set as local table, wherever the frame has it
                byte packed = gif[pos + 9];
                bool local = (packed & 0x80) != 0;
                int table = local ? pos + 10 : 13;
                byte tablePacked = local ? packed : gif[10];
                writer.Write(gif, pos, 9);
                writer.Write((byte)(0x80 | (packed & 0x40) | (tablePacked & 7)));
                writer.Write(gif, table, TableLength(tablePacked));

                // LZW minimum code size and the data sub-blocks
                int data = pos + 10 + (local ? TableLength(packed) : 0);
                writer.Write(gif, data, SkipSubBlocks(gif, data + 1) - data);
            }
            writer.Write((byte)0x3B);
            writer.Flush();
        }

        /// <summary>
        /// Length of the colour table that a packed field with its table flag set announces
        /// </summary>
        static int TableLength(byte packed)
        {
            return (packed & 0x80) != 0 ? 3 << ((packed & 7) + 1) : 0;
        }

        static int SkipSubBlocks(byte[] gif, int pos)
        {
            while (gif[pos] != 0)
                pos += gif[pos] + 1;
            return pos + 1;
        }
    }
}
