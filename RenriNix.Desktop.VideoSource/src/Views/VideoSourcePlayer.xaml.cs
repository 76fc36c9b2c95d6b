using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace RenriNix.Desktop.VideoSource.Views
{
    public delegate void NewFrameHandler(object sender, ref Bitmap image);

    /// <summary>
    /// Shows the live camera frames that VideoProcessorController hands it. One shared instance: the
    /// view in VideoPlayerRegion is the one the view models read frames from.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class VideoSourcePlayer : UserControl
    {
        private BitmapImage _currentVideoFrame;

        /// <summary>
        /// Raised on the camera's thread for each frame, before it is shown; a handler may draw on the
        /// image or replace it.
        /// </summary>
        public event NewFrameHandler NewFrame;

        public VideoSourcePlayer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The latest frame, frozen so any thread may use it; null before the first frame.
        /// </summary>
        public BitmapImage GetCurrentVideoFrame()
        {
            return _currentVideoFrame;
        }

        internal void ShowFrame(Bitmap frame)
        {
            NewFrame?.Invoke(this, ref frame);
            var image = new BitmapImage();
            using (var stream = new MemoryStream())
            {
                frame.Save(stream, ImageFormat.Bmp);
                stream.Position = 0;
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            _currentVideoFrame = image;
            Dispatcher.BeginInvoke(new Action(() => VideoFrame.Source = image));
        }
    }
}
