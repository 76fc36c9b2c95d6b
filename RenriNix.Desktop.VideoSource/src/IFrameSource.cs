using System;
using System.Drawing;

namespace RenriNix.Desktop.VideoSource
{
    /// <summary>
    /// A camera: delivers frames of the asked size at a steady rate once started. Holds no WPF types,
    /// so a camera and the recorder run without WPF.
    /// </summary>
    public interface IFrameSource
    {
        /// <summary>
        /// Raised on the camera's own thread for each frame; the bitmap is valid only during the call.
        /// </summary>
        event Action<Bitmap> NewFrame;

        /// <summary>
        /// Frames per second.
        /// </summary>
        double FrameRate { get; }

        void Start(string videoDevice, Size frameSize);

        void Stop();
    }
}
