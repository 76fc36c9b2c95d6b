/*
 * Checks the path from camera to file for recording, and the overlay drawing on plain bitmaps. The
 * recorder receives frames only through the camera's NewFrame event, so it is attached before
 * Start. Close follows Stop, and the file is probed only after both. The overlay test draws twice
 * with one painter, changing ShowItems and ObservationInfo between the two draws.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using Camera;
using FFMpegCore;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.VideoSource;
using Xunit;

namespace RenriNix.Desktop.Tests
{
    public class VideoTests
    {
        [Fact]
        public void CameraFramesAreRecordedAsH264AndAPauseAddsNoTime()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".mp4");
            var camera = new CameraDevice();
            var recorder = new VideoRecorder(file, camera.FrameRate, 0);
            camera.NewFrame += recorder.Write;

            // One second of recording, one paused and one recording again, so the recorder's
            // duration should come to about two seconds, not three.
            camera.Start("Kamera", new Size(320, 240));
            Thread.Sleep(1000);
            recorder.Paused = true;
            Thread.Sleep(1000);
            recorder.Paused = false;
            Thread.Sleep(1000);
            camera.Stop();
            recorder.Close();

            var video = FFProbe.Analyse(file);
            File.Delete(file);
            Assert.Equal(("h264", "yuv420p", 320, 240), (video.PrimaryVideoStream.CodecName, video.PrimaryVideoStream.PixelFormat, video.PrimaryVideoStream.Width, video.PrimaryVideoStream.Height));
            Assert.InRange(recorder.Duration.TotalSeconds, 1.7, 2.3);
            // The file's own duration must match the recorder's within 0.1 s, so the paused second
            // must not show up in the stream either.
            Assert.InRange(video.Duration.TotalSeconds, recorder.Duration.TotalSeconds - 0.1, recorder.Duration.TotalSeconds + 0.1);
        }

        [Fact]
        public void OsdDrawsEnabledItemsWhileShownAndTheObservationRegardless()
        {
            // Only Position is enabled, so Date, placed at top 60, must not be drawn.
            var osd = new OsdPainter
            {
                FontFamily = FontFamily.GenericSansSerif, FontSize = 20, FillColor = Color.Red, StrokeColor = Color.Red,
                Items = new List<OsdItem>
                {
                    new OsdItem { Key = "Position", LeftPosition = 10, TopPosition = 10, IsEnabled = true },
                    new OsdItem { Key = "Date", LeftPosition = 10, TopPosition = 60 }
                }
            };
            // True when any pixel in x 0–199 and the 30 rows from top has a red channel above 128.
            bool RedIn(Bitmap b, int top) => Enumerable.Range(0, 200).Any(x => Enumerable.Range(top, 30).Any(y => b.GetPixel(x, y).R > 128));

            using (var shown = new Bitmap(320, 240))
            using (var hidden = new Bitmap(320, 240))
            {
                osd.Draw(shown, null, null);
                osd.ShowItems = false;
                osd.ObservationInfo = "Kök";
                osd.Draw(hidden, null, null);

                // With items shown, only the enabled Position row is red. After the items are
                // hidden and ObservationInfo is set, the Position row is clear and red appears in
                // the rows from 180.
                Assert.Equal((true, false, false), (RedIn(shown, 10), RedIn(shown, 60), RedIn(shown, 180)));
                Assert.Equal((false, true), (RedIn(hidden, 10), RedIn(hidden, 180)));
            }
        }
    }
}
