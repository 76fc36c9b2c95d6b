/*
 * A popup view model that displays a picture. When the host assigns a
 * CreateObservationNotification, its PictureFilePath is loaded into CanalDetailPicture.
 * CloseCommand calls the host's FinishInteraction callback to close the popup.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Validation;
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using System.Windows.Media;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CanalDetailPictureViewerViewModel : ValidatableBindableBase, IInteractionRequestAware
    {
        public ICommand CloseCommand { get; set; }
        private ImageSource _canalDetailPicture;
        private INotification _notification;

        public ImageSource CanalDetailPicture
        {
            get { return _canalDetailPicture; }
            set { SetProperty(ref _canalDetailPicture, value); }
        }

        [ImportingConstructor]
        public CanalDetailPictureViewerViewModel()
        {
            // FinishInteraction is supplied by the interaction host, so running the command before
            // the host sets it does nothing.
            CloseCommand = new DelegateCommand(() =>
            {
                if (FinishInteraction != null)
                    FinishInteraction();
            });
        }

        public Action FinishInteraction { get; set; }
        public INotification Notification
        {
            get { return _notification; }
            set
            {
                SetProperty(ref _notification, value);
                // Notifications of any other type leave the previously shown picture in place.
                var notif = _notification as CreateObservationNotification;
                if (notif != null)
                {
                    // The Uri constructor throws on a relative path string, so PictureFilePath
                    // must be an absolute path or file URI.
                    CanalDetailPicture = Utils.BitmapFromUri(new Uri(notif.PictureFilePath));
                }
            }
        }
    }
}
