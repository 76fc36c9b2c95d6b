// Stand-in for the inspection robot's camera: a capture device that cannot be had here. It makes
// frames of the asked size at a steady 25 per second: a bar moving across, the device name and a
// frame counter.
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using RenriNix.Desktop.VideoSource;

namespace Camera
{
    [Export(typeof(IFrameSource))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CameraDevice : IFrameSource
    {
        private Thread _thread;
        private volatile bool _running;

        public event Action<Bitmap> NewFrame;

        public double FrameRate => 25;

        public void Start(string videoDevice, Size frameSize)
        {
            Stop();
            _running = true;
            _thread = new Thread(() => Run(videoDevice, frameSize)) { IsBackground = true, Name = "Camera" };
            _thread.Start();
        }

        public void Stop()
        {
            _running = false;
            if (_thread != null && _thread != Thread.CurrentThread)
                _thread.Join();
            _thread = null;
        }

        private void Run(string videoDevice, Size size)
        {
            var clock = Stopwatch.StartNew();
            using (var font = new Font(FontFamily.GenericSansSerif, Math.Max(8, size.Height / 16f)))
            {
                for (long n = 0; _running; n++)
                {
                    var wait = n * 1000 / FrameRate - clock.ElapsedMilliseconds;
                    if (wait > 0)
                        Thread.Sleep((int)wait);
                    using (var frame = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb))
                    {
                        using (var g = Graphics.FromImage(frame))
                        {
                            g.Clear(Color.FromArgb(40, 48, 56));
                            g.FillRectangle(Brushes.DarkOrange, n * 8 % size.Width, 0, size.Width / 16, size.Height);
                            g.DrawString(videoDevice + "  #" + n, font, Brushes.White, 10, size.Height / 2f);
                        }
                        NewFrame?.Invoke(frame);
                    }
                }
            }
        }
    }
}
