/*
 * A popup video player driven by a VideoPlayerNotification. Assigning the notification builds a
 * manually controlled MediaElement and starts playback at once. When the media opens, it seeks to
 * the notification's Position, sets the slider range to the clip length in milliseconds, and
 * starts a 500 ms timer that copies the playback position into SliderValue. PlayToggleCommand
 * plays or pauses according to IsPlay, and the media-ended handler clears IsPlay. Reading
 * FinishInteraction stops the timer.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Validation;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CanalDetailVideoPlayerViewModel : ValidatableBindableBase
        , IInteractionRequestAware
    {
        public ICommand PlayToggleCommand { get; set; }

        private MediaElement _video;

        public MediaElement Video
        {
            get { return _video; }
            set { SetProperty(ref _video, value); }
        }

        private bool _isPlay;

        public bool IsPlay
        {
            get { return _isPlay; }
            set { SetProperty(ref _isPlay, value); }
        }


        private double _sliderMaximum;

        public double SliderMaximum
        {
            get { return _sliderMaximum; }
            set { SetProperty(ref _sliderMaximum, value); }
        }

        private double _sliderValue;

        public double SliderValue
        {
            get { return _sliderValue; }
            set { SetProperty(ref _sliderValue, value); }
        }

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so the tick handler can read the MediaElement
        /// directly.
        /// </summary>
        DispatcherTimer _timer = new DispatcherTimer(DispatcherPriority.Normal);
        [ImportingConstructor]
        public CanalDetailVideoPlayerViewModel()
        {
            PlayToggleCommand = new DelegateCommand(OnPlayToggle);

            _timer.Interval = TimeSpan.FromMilliseconds(500);
            _timer.Tick += _timer_Tick;
        }

        /// <summary>
        /// Acts on IsPlay's current value, with true meaning play and false meaning pause. IsPlay
        /// must therefore already hold the wanted state when the command runs.
        /// </summary>
        private void OnPlayToggle()
        {
            if (Video != null)
            {
                if (IsPlay)
                    Video.Play();
                else
                    Video.Pause();

                // If the position sits exactly at the full duration, the clip cannot continue, so
                // IsPlay is reset to false.
                if (Video.NaturalDuration.HasTimeSpan && Video.NaturalDuration.TimeSpan == Video.Position)
                    IsPlay = false;
            }
            else
                IsPlay = false;

        }

        void _timer_Tick(object sender, EventArgs e)
        {

            if (Video != null && Video.Position != null)
            {
                // Uses milliseconds, the same unit as SliderMaximum. For example, 90 seconds into
                // the clip gives a SliderValue of 90000.
                SliderValue = Video.Position.TotalMilliseconds;
            }

        }

        Action _finishInteraction;
        public Action FinishInteraction
        {
            get
            {
                // Any read of this property stops the position timer, so the timer halts as soon
                // as the host retrieves the close callback.
                _timer.IsEnabled = false;
                _timer.Stop();
                return _finishInteraction;
            }

            set
            {
                _finishInteraction = value;
            }
        }


        INotification _notification;
        public INotification Notification
        {
            get { return _notification; }
            set
            {
                SetProperty(ref _notification, value);
                VideoPlayerNotification notif = _notification as VideoPlayerNotification;

                if (notif != null && !string.IsNullOrEmpty(notif.VideoFilePath))
                {
                    // Each matching notification builds a fresh MediaElement. Manual loading means
                    // playback starts only through the Play and Pause calls in this class.
                    Video = new MediaElement();
                    Video.Source = new Uri(notif.VideoFilePath);
                    Video.LoadedBehavior = MediaState.Manual;
                    // The handlers are attached before Play so that MediaOpened, which performs
                    // the seek and sets up the slider, is not missed.
                    Video.MediaOpened += Video_MediaOpened;
                    Video.MediaEnded += Video_MediaEnded;
                    SliderValue = Video.Position.TotalMilliseconds;
                    Video.Play();
                    IsPlay = true;
                    // Refreshes every binding so the view picks up the new Video element along
                    // with the slider values.
                    OnPropertyChanged("");

                }


            }
        }

        private void Video_MediaEnded(object sender, RoutedEventArgs e)
        {
            IsPlay = false;
        }

        private void Video_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Playback starts at the observation's time sent with the notification.
            Video.Position = (Notification as VideoPlayerNotification).Position;
            // When the media reports no duration, the slider maximum stays unset and the timer
            // never starts, so the slider does not follow playback.
            if (Video.NaturalDuration.HasTimeSpan)
            {
                SliderMaximum = Video.NaturalDuration.TimeSpan.TotalMilliseconds;
                _timer.IsEnabled = true;
                _timer.Start();
            }
        }
    }
}
