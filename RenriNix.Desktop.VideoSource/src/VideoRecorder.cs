using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using FFMpegCore;
using FFMpegCore.Enums;
using FFMpegCore.Pipes;

namespace RenriNix.Desktop.VideoSource
{
    /// <summary>
    /// Writes frames into one video file through the ffmpeg program: raw BGRA frames are piped to it
    /// and stored as H.264 (yuv420p) in an .mp4, which WPF's MediaElement plays. Each written frame
    /// lasts 1/FrameRate in the file; while Paused frames are dropped, so a pause leaves no gap and
    /// adds no time. ffmpeg starts with the first frame, whose size the file takes. Not thread-safe:
    /// the caller keeps Write and Close apart.
    /// </summary>
    public class VideoRecorder
    {
        private readonly BlockingCollection<IVideoFrame> _frames = new BlockingCollection<IVideoFrame>();
        private Task _encoding;
        private int _frameCount;

        /// <param name="bitrate">kbit/s; 0 keeps the encoder's default quality.</param>
        public VideoRecorder(string filePath, double frameRate, int bitrate)
        {
            FilePath = filePath;
            FrameRate = frameRate;
            Bitrate = bitrate;
        }

        public string FilePath { get; }

        public double FrameRate { get; }

        public int Bitrate { get; }

        public bool Paused { get; set; }

        /// <summary>
        /// Recorded time: the length of the frames written so far.
        /// </summary>
        public TimeSpan Duration => TimeSpan.FromSeconds(_frameCount / FrameRate);

        public void Write(Bitmap frame)
        {
            // Frames are dropped once ffmpeg has ended (e.g. it failed to start).
            if (Paused || _encoding?.IsCompleted == true)
                return;
            _frames.Add(new RawFrame(frame));
            _frameCount++;
            if (_encoding == null)
                _encoding = Task.Run(() => FFMpegArguments
                    .FromPipeInput(new RawVideoPipeSource(_frames.GetConsumingEnumerable()) { FrameRate = FrameRate })
                    .OutputToFile(FilePath, true, o =>
                    {
                        o.WithVideoCodec(VideoCodec.LibX264).WithSpeedPreset(EncoderPreset.VeryFast).WithCustomArgument("-pix_fmt yuv420p");
                        if (Bitrate > 0)
                            o.WithVideoBitrate(Bitrate);
                    })
                    .ProcessAsynchronously());
        }

        /// <summary>
        /// Ends the file: ffmpeg encodes the frames still queued and closes it.
        /// </summary>
        public void Close()
        {
            _frames.CompleteAdding();
            _encoding?.Wait();
        }

        private class RawFrame : IVideoFrame
        {
            private readonly byte[] _data;

            public RawFrame(Bitmap bitmap)
            {
                Width = bitmap.Width;
                Height = bitmap.Height;
                // 32 bits a pixel, so rows carry no padding.
                var bits = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                _data = new byte[Width * Height * 4];
                Marshal.Copy(bits.Scan0, _data, 0, _data.Length);
                bitmap.UnlockBits(bits);
            }

            public int Width { get; }

            public int Height { get; }

            public string PixelFormat => "bgra";

            public void Serialize(Stream pipe) => pipe.Write(_data, 0, _data.Length);

            public Task SerializeAsync(Stream pipe, CancellationToken token) => pipe.WriteAsync(_data, 0, _data.Length, token);
        }
    }
}
