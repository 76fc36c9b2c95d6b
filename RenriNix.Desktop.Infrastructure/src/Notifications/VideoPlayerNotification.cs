using System;
using Prism.Interactivity.InteractionRequest;

namespace RenriNix.Desktop.Infrastructure.Notifications
{
    /// <summary>
    /// Opens the video player on a canal's video at a position.
    /// </summary>
    public class VideoPlayerNotification : Notification
    {
        public string VideoFilePath { get; set; }

        public TimeSpan Position { get; set; }
    }
}
