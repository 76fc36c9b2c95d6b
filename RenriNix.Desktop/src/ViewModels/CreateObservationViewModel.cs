/*
 * Drives the dialog that records a new observation (a CanalDetail) on a canal, opened through a
 * Prism interaction request whose CreateObservationNotification carries the canal id, the
 * observation type and, for measurements, an annotated photo. Assigning Notification refreshes all
 * bindings, and the view model's own PropertyChanged handler then presets the description text for
 * some types. Saving validates the form and the model, marks the confirmation, hands the overlay
 * text to the video processor, optionally stores a JPEG picture, creates the detail through the
 * canal service and publishes CanalDetailCreatedEvent. It then resets the form and calls
 * FinishInteraction.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.ModelRepository.Validation;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Views;
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Prism.Mvvm;
using Fluent;
using System.Windows.Input;
using RenriNix.Desktop.Services;
using System.Collections.Generic;
using System.Data;
using RenriNix.Desktop.ModelRepository;
using System.Threading;
using RenriNix.Desktop.VideoSource.Controller;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CreateObservationViewModel : ValidatableBindableBase, IInteractionRequestAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ICanalService _canalService;
        private readonly IPreDefinedValueService _preDefinedValueService;
        private readonly IProjectService _projectService;
        private readonly VideoProcessorController _videoProcessorController;
        private readonly VideoSourcePlayer _videoSourcePlayer;
        private readonly CommonSettings _commonSettings;
        private readonly IControlPanelConnectionService _controlPanelService;
        /// <summary>
        /// Loaded once in the constructor from the "SystemObservation" values and not reloaded
        /// afterwards.
        /// </summary>
        private List<PreDefinedValue> _preDefinedObservations;
        public ICommand SaveCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public List<PreDefinedValue> PreDefinedObservations
        {
            get
            {
                return _preDefinedObservations;
            }
            set
            {
               SetProperty(ref _preDefinedObservations, value);
            }
        }

        private string _selectedPreDefinedObservation;

        /// <summary>
        /// The Required rule checks this displayed text; OnSave runs it through ValidateProperties
        /// before anything is stored.
        /// </summary>
        [Required(ErrorMessage = "Yorum giriniz.")]
        public string SelectedPreDefinedObservation
        {
            get
            {
                return _selectedPreDefinedObservation;
            }
            // Trimmed input is matched against the predefined values by trimmed Value. On a match,
            // Description takes the entry's untrimmed Value and Atv its Code; otherwise the text
            // is kept as free text and Atv is cleared. For example, "  Foo " against an entry with
            // Value "Foo" stores "Foo" and that entry's Code, while an unmatched "  Bar " stores
            // Description "Bar" and an empty Atv.
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    if (PreDefinedObservations != null)
                    {
                        var matchingObservation = PreDefinedObservations.Where(s => s.Value.Trim() == value.Trim()).FirstOrDefault();
                        if (matchingObservation != null)
                        {
                            // When a predefined entry matches but no observation object exists,
                            // nothing is written and the selected text keeps its old value.
                            if (_observation != null)
                            {
                                _observation.Description = matchingObservation.Value;
                                _observation.Atv = matchingObservation.Code;
                                SetProperty(ref _selectedPreDefinedObservation, value.Trim());
                            }
                        }
                        else
                        {
                            _observation.Description = value.Trim();
                            _observation.Atv = string.Empty;
                            SetProperty(ref _selectedPreDefinedObservation, value.Trim());
                        }
                    }
                    else
                    {
                        _observation.Description = value.Trim();
                        _observation.Atv = string.Empty;
                        SetProperty(ref _selectedPreDefinedObservation, value.Trim());
                    }

                }
                else
                {
                    // Null or empty input clears Description and Atv. The stored text becomes null
                    // for null input and "" for empty input.
                    _observation.Description = string.Empty;
                    _observation.Atv = string.Empty;
                    SetProperty(ref _selectedPreDefinedObservation, value?.Trim());
                }

            }
        }
        /// <summary>
        /// The backing field and Observation are the same object. OnSave writes through both names,
        /// and ResetForm replaces it with a fresh CanalDetail.
        /// </summary>
        private CanalDetail _observation;
        public CanalDetail Observation
        {
            get
            {
                return _observation;
            }
            set
            {
                 SetProperty(ref _observation, value);
            }
        }

        public Action FinishInteraction { get; set; }


        private INotification _notification;
        public INotification Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                SetProperty(ref _notification, value);
                // SetProperty first raises "Notification", which the PropertyChanged handler
                // reacts to. The all-properties refresh then makes the derived getters below
                // re-read the new notification.
                OnPropertyChanged(string.Empty);
            }
        }
        /// <summary>
        /// Returns 0 while no notification is set. OnSave only proceeds for ids greater than 0.
        /// </summary>
        public int ActiveCanalId
        {
            get
            {
                int id = 0;
                if (Notification != null)
                {
                    CreateObservationNotification myNotification = Notification as CreateObservationNotification;
                    id = myNotification.CanalId;
                }

                return id;
            }
        }
        public CanalDetailType ObservationType
        {
            get
            {
                CanalDetailType type = CanalDetailType.Default;
                if (Notification != null)
                {
                    CreateObservationNotification myNotification = Notification as CreateObservationNotification;
                    type = myNotification.NotificationType;
                }

                return type;
            }
        }
        /// <summary>
        /// The picture area is hidden only for TextObservation; every other type, including
        /// Default, shows it.
        /// </summary>
        public Visibility ShowCaptureImage
        {
            get
            {
                return ObservationType == CanalDetailType.TextObservation ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        /// <summary>
        /// Evaluated on every read. For the live-picture types each read takes a new frame from the
        /// video player; measurement types return the photo exported by the drawing tools; all
        /// other types return null, so OnSave stores no picture for them.
        /// </summary>
        public ImageSource CaptureImageSource
        {
            get
            {
                if (ObservationType == CanalDetailType.ManHoleMeasure
                    || ObservationType == CanalDetailType.StreetPicture
                    || ObservationType == CanalDetailType.PictureObservation
                    || ObservationType == CanalDetailType.EntryFlueObservation
                    || ObservationType == CanalDetailType.ExitFlueObservation)
                {
                    return _videoSourcePlayer.GetCurrentVideoFrame();
                }
                else if (ObservationType == CanalDetailType.CanalDeflectionMeasure
                    || ObservationType == CanalDetailType.CanalCrackMeasure)
                {
                    if (Notification != null)
                    {
                        CreateObservationNotification myNotification = Notification as CreateObservationNotification;
                        return myNotification.CanalPhoto;
                    }
                    else
                        return null;
                }
                else
                {
                    return null;
                }

            }
        }

        [ImportingConstructor]
        public CreateObservationViewModel(IEventAggregator eventAggregator,
            IApplicationService applicationService,
            IProjectService projectService, 
            IPreDefinedValueService preDefinedValueService,
            ICanalService canalService,
            VideoSourcePlayer videoSourcePlayer,
            VideoProcessorController videoProcessorController,
            SettingProvider<CommonSettings> commonSettings,
            IControlPanelConnectionService controlPanelService)
        {
            _eventAggregator = eventAggregator;
            _canalService = canalService;
            _preDefinedValueService = preDefinedValueService;
            _projectService = projectService;
            _videoSourcePlayer = videoSourcePlayer;
            _videoProcessorController = videoProcessorController;
            _commonSettings = commonSettings.Settings;
            _controlPanelService = controlPanelService;
            SaveCommand = new DelegateCommand(OnSave);
            CancelCommand = new DelegateCommand(OnCancel);
            // Subscribing to its own PropertyChanged lets the view model react to a new
            // Notification after the setter has stored it.
            this.PropertyChanged += CreateObservationViewModel_PropertyChanged;
            _preDefinedObservations = _preDefinedValueService.GetAllByType("SystemObservation");
            // Created here so the SelectedPreDefinedObservation setter has an object to write into
            // before any dialog is opened.
            _observation = new CanalDetail();
        }

        private void CreateObservationViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Notification is handled, so the refreshes raised inside this
            // handler and by the setter do not re-enter the switch.
            if (e.PropertyName == "Notification")
            {
                OnPropertyChanged(string.Empty);
                // Manhole, street, entry and exit types get a fixed description, assigned through
                // the setter so it can match a predefined value and pick up its code. The
                // remaining types keep whatever text is present.
                switch (ObservationType)
                {
                    case CanalDetailType.ManHoleMeasure:
                        SelectedPreDefinedObservation = "Baca Derinliği";
                        break;

                    case CanalDetailType.StreetPicture:
                        SelectedPreDefinedObservation = "Sokak Resmi";
                        break;

                    case CanalDetailType.PictureObservation:
                        //Bir şey yapmamıza gerek yok
                        break;
                    case CanalDetailType.TextObservation:
                        //Bir şey yapmamıza gerek yok
                        break;
                    case CanalDetailType.Default:
                        //Bir şey yapmamıza gerek yok
                        break;

                    case CanalDetailType.EntryFlueObservation:
                        SelectedPreDefinedObservation = "Kanal Başı";
                        break;

                    case CanalDetailType.ExitFlueObservation:
                        SelectedPreDefinedObservation = "Kanal Sonu";
                        break;
                }
                // Raised explicitly because SetProperty stays silent when the assigned text equals
                // the current one, for example when the same type is opened twice.
                OnPropertyChanged("SelectedPreDefinedObservation");
            }
        }
        private void OnSave()
        {
            // Without a positive canal id or an observation object, nothing happens and the dialog
            // stays open.
            if (ActiveCanalId > 0 && _observation != null)
            {
                // Both the view model's Required rule and the model's own rules are evaluated, and
                // the save proceeds only when neither reports errors.
                ValidateProperties();
                _observation.ValidateProperties();
                if (!_observation.HasErrors && !this.HasErrors)
                {
                    // Confirmed is set only when the observation is really saved.
                    (Notification as Confirmation).Confirmed = true;
                    _observation.CanalId = ActiveCanalId;
                    Observation.CanalId = ActiveCanalId;
                    // The position is taken from the control panel service at the moment of
                    // saving.
                    Observation.Position = this._controlPanelService.Position;

                    // The overlay text is handed to the video processor before any frame is
                    // captured below.
                    _videoProcessorController.ObservationInfo = _observation.Description;
                    _videoProcessorController.ObservationInfo2 = _observation.Description2;
                    Thread.Sleep(50); //observation info text'in ekranda kalması için 50 ms beklettim
                    // The frame is encoded to JPEG in memory and decoded back into a BitmapImage.
                    // OnLoad makes the decoder read all pixels during EndInit, before the memory
                    // stream is disposed at the end of the using block. Picture1 is set only when
                    // the file returned by SavePicture exists.
                    if (CaptureImageSource != null)
                    {
                        var bitMapSource = new BitmapImage();
                        var encoder = new JpegBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(CaptureImageSource as BitmapSource));

                        FileInfo savedPicture;
                        using (var memoryStream = new MemoryStream())
                        {
                            encoder.Save(memoryStream);
                            memoryStream.Seek(0, System.IO.SeekOrigin.Begin);
                            bitMapSource.BeginInit();
                            bitMapSource.CacheOption = BitmapCacheOption.OnLoad;
                            bitMapSource.StreamSource = memoryStream;
                            bitMapSource.EndInit();
                        }
                        savedPicture = Utils.SavePicture(_projectService.ActiveProject , _projectService.GetActiveCanal(), _observation, bitMapSource);
                        if (savedPicture.Exists)
                        {
                            Observation.Picture1 = savedPicture.FullName;
                        }
                    }
                    
                    // Stores the canal video duration in milliseconds. Convert.ToInt64 rounds
                    // halves to even, so 1234.5 ms becomes 1234 and 1235.5 ms becomes 1236.
                    Observation.VideoTime = Convert.ToInt64(this._videoProcessorController.CanalVideoDuration.TotalMilliseconds);
                    Observation.CanalDetailType = ObservationType;

                    // The detail is stored before the event is published, so subscribers receive
                    // an object that has already been created.
                    _canalService.CreateCanalDetail(Observation);

                    if (Observation.CanalDetailType == CanalDetailType.ExitFlueObservation)
                    {
                        Canal currentCanal =  _projectService.GetActiveCanal();
                        if (currentCanal !=null)
                        {
                        }
                    }

                    // _observation is the same object just stored as Observation.
                    _eventAggregator.GetEvent<CanalDetailCreatedEvent>().Publish(_observation);
                    // Close resets the form before FinishInteraction, so the next time the dialog
                    // opens it starts from a new CanalDetail.
                    Close();
                }
            }

        }
        /// <summary>
        /// Marks the confirmation as not confirmed, so a caller's callback can tell a cancel from a
        /// save.
        /// </summary>
        public void OnCancel()
        {
            (Notification as Confirmation).Confirmed = false;
            Close();
        }
        private void Close()
        {
            ResetForm();
            if (FinishInteraction != null)
            {
                FinishInteraction();
            }
        }
        /// <summary>
        /// A new CanalDetail replaces the saved one so later edits cannot touch it. The Required
        /// error is cleared before the text is emptied through the setter, which also clears
        /// Description and Atv on the new object.
        /// </summary>
        private void ResetForm()
        {
            Observation = new CanalDetail();
            ErrorsContainer.ClearErrors("SelectedPreDefinedObservation");
            SelectedPreDefinedObservation = string.Empty;
        }
    }
}
