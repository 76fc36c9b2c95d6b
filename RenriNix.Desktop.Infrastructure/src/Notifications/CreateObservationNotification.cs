using System.Windows.Media.Imaging;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.Infrastructure.Notifications
{
    /// <summary>
    /// Opens the observation dialog for a canal, or the picture viewer for a stored picture.
    /// </summary>
    public class CreateObservationNotification : Confirmation
    {
        public CanalDetailType NotificationType { get; set; }

        public int CanalId { get; set; }

        public string PictureFilePath { get; set; }

        /// <summary>
        /// The frame with the measurement drawn on it, for deflection and crack observations.
        /// </summary>
        public BitmapImage CanalPhoto { get; set; }
    }
}
