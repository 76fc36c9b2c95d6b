/*
 * Runs the main window of an application that records canal observations, as a Prism view model
 * exposing bindable state, commands and interaction requests that it keeps current from events
 * received through the event aggregator. Most commands first read the project service's active
 * canal and its detail records. They refuse with an error notification when the begin and end
 * records are not in the required state, and otherwise raise an interaction request whose dialog
 * records the observation. Report commands build Excel or PDF writers for the active project and
 * show any exception as an error dialog. Position flows both ways: device updates arrive by event
 * and are stored directly, while user edits to CanalPosition are published back out. The
 * constructor creates the commands, subscriptions and interaction requests that every handler
 * relies on.
 */
using System;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Controller;
using RenriNix.Desktop.VideoSource.Views;
using RenriNix.Desktop.Views;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using RenriNix.Desktop.Infrastructure.InteractionRequests.InteractionRequest;
using RenriNix.Desktop.ModelRepository.Settings;

namespace RenriNix.Desktop.ViewModels
{
    /// <summary>
    /// Exported through MEF and built by the importing constructor below. The view binds to its
    /// properties, commands and interaction requests, and it reacts to events that other parts
    /// publish through the event aggregator.
    /// </summary>
    [Export]

    public class MainWindowViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ICanalService _canalService;
        private readonly VideoProcessorController _videoProcessorController;
        private readonly CanalCreateOrEditViewModel _canalCreateOrEditViewModel;
        private readonly IControlPanelConnectionService _controlPanelConnectionService;
        private readonly IProjectService _projectService;
        private readonly VideoSourcePlayer _videoSourcePlayer;
        private readonly IPreDefinedValueService _preDefinedValueService;
        /// <summary>
        /// Backing field for BackStageIsOpen. It stays true while the project service has no active
        /// project, because the setter refuses to close the backstage then.
        /// </summary>
        private bool _backStageIsOpen;
        private int _activeMenuTab;
        private int _tabSelectedIndex;
        private bool _manHoleButtonState;
        private bool _showOsdInfo;
        /// <summary>
        /// Mirrors the last ControlPanelConnectionChangedEvent payload. The calibration and motor
        /// speed handlers read this field directly and refuse to open their popups while it is
        /// false.
        /// </summary>
        private bool _controlPanelConnectionStatus;
        /// <summary>
        /// Holds the position shown in the view. The PositionChangedEvent handler writes it
        /// directly, so device updates skip the setter and are not sent back out as manual position
        /// changes.
        /// </summary>
        private double _canalPosition;
        private Visibility _mainWindowVisibility;

        /// <summary>
        /// Taken from the settings provider's Settings in the constructor.
        /// </summary>
        private CommonSettings CommonSettings { get; set; }

      

       
        /// <summary>
        /// Controls the backstage area that holds the project list. Closing it is refused while the
        /// project service has no active project, and every set to true reloads the project list.
        /// </summary>
        public bool BackStageIsOpen
        {
            get { return _backStageIsOpen; }
            set
            {
                // A request to close with no active project is turned into true. SetProperty
                // raises nothing when the stored value is already true, so this explicit
                // notification is what makes the bound view read true back and undo its own close.
                if (_projectService != null && _projectService.ActiveProject == null && value == false)
                {
                    value = true;
                    OnPropertyChanged("BackStageIsOpen");
                }

                //Proje listesi yükleniyor.
                if (value)
                {
                    // LoadProjects runs on every set to true, including when a close was just
                    // turned back into an open above, so the list is rebuilt each time the
                    // backstage shows.
                    var viewModel = CommonServiceLocator.ServiceLocator.Current
                        .GetInstance<ProjectListViewModel>();
                    viewModel.LoadProjects();
                }

                SetProperty(ref _backStageIsOpen, value);
            }
        }

        /// <summary>
        /// The setter raises no change notification. Code that changes it from the view model side
        /// must raise one itself, as OnActiveProjectDeleted does.
        /// </summary>
        public int ActiveMenuTab
        {
            get { return _activeMenuTab; }
            set
            {
                _activeMenuTab = value;
            }
        }

        /// <summary>
        /// Selecting tab 1 prepares the canal editor view model. The preparation runs on every set
        /// to 1, even when the index already was 1, because it sits after SetProperty and does not
        /// depend on whether the value changed.
        /// </summary>
        public int TabSelectedIndex
        {
            get { return _tabSelectedIndex; }
            set
            {
                SetProperty(ref _tabSelectedIndex, value);

                if (value == 1)
                {
                    // Only an Id greater than 0 counts as an existing canal. An active canal with
                    // Id 0 is treated like no canal, and the editor gets a new canal dated today
                    // with Meter 0.
                    if (_projectService != null && _projectService.GetActiveCanal() != null &&
                        _projectService.GetActiveCanal().Id > 0)
                    {
                        _canalCreateOrEditViewModel.Canal = _projectService.GetActiveCanal();
                    }
                    else
                    {
                        _canalCreateOrEditViewModel.Canal = new Canal()
                        {
                            Date = DateTime.Now.Date,
                            Meter = 0
                        };
                    }
                }
               
            }
        }

        /// <summary>
        /// Holds the manhole toggle state. OnManHoleMeasure sets it back to false whenever it
        /// refuses to arm or finish a measurement, so the bound state returns to off.
        /// </summary>
        public bool ManHoleButtonState
        {
            get { return _manHoleButtonState; }
            set { SetProperty(ref _manHoleButtonState, value); }
        }

        /// <summary>
        /// Mirror of the video processor controller's ShowOsdInfo flag for binding.
        /// OnShowOsdInfoCommand flips the controller first and then copies the value here.
        /// </summary>
        public bool ShowOsdInfo
        {
            get { return _showOsdInfo; }
            set { SetProperty(ref _showOsdInfo, value); }
        }

        public bool ControlPanelConnectionStatus
        {
            get { return _controlPanelConnectionStatus; }
            set { SetProperty(ref _controlPanelConnectionStatus, value); }
        }

        public ICommand AddNewCanalCommand { get; set; }


        public ICommand SettingsCommand { get; set; }


        public ICommand ManHoleMeasureCommand { get; set; }

        public ICommand ShowOsdInfoCommand { get; set; }

        public ICommand StreetPictureCommand { get; set; }

        public ICommand CanalBeginCommand { get; set; }

        public ICommand CanalEndCommand { get; set; }

        public ICommand TextObservationCommand { get; set; }

        public ICommand PictureObservationCommand { get; set; }

        public ICommand OperatorInfoCommand { get; set; }

        public ICommand CustomerInfoCommand { get; set; }

        public ICommand CompanyInfoCommand { get; set; }

        public ICommand CanalDeflectionCommand { get; set; }

        public ICommand CanalCrackCommand { get; set; }

        public ICommand PdfReportCommand { get; set; }

        public ICommand SlopeChartCommand { get; set; }

        public ICommand PositionResetCommand { get; set; }

        public ICommand ProjectInfoCommand { get; set; }

        public ICommand OverViewReportCommand { get; set; }

        public ICommand ProgressReportCommand { get; set; }

        public ICommand LiveVideoStreamCommand { get; set; }

        public ICommand EncoderCalibrationCommand { get; set; }

        public ICommand SlopeCalibrationCommand { get; set; }

        public ICommand SetMotorSpeedCommand { get; set; }

        /// <summary>
        /// Every set publishes PositionManuelSetEvent with the new value, even when it equals the
        /// old one, so the constructor's CanalPosition = 0 also publishes 0. Device updates go
        /// through the PositionChangedEvent handler instead, which notifies without publishing.
        /// </summary>
        public double CanalPosition
        {
            get { return _canalPosition; }
            set
            {
                SetProperty(ref _canalPosition, value);
                _eventAggregator.GetEvent<PositionManuelSetEvent>().Publish(value);
            }
        }

        /// <summary>
        /// Reads and writes the project service's SlopeMeasureStarted flag. The getter returns
        /// false when there is no service. The setter raises no change notification, so the
        /// constructor's handlers raise IsSlopeStarted themselves after recording start, pause and
        /// stop, and after an end record.
        /// </summary>
        public bool IsSlopeStarted
        {
            get
            {
                if (_projectService != null)
                {
                    return _projectService.SlopeMeasureStarted;
                }
                return false;
            }
            set
            {
                _projectService.SlopeMeasureStarted = value;
            }
        }
        public ICommand ExitCommand { get; set; }

        /// <summary>
        /// Plain backing store: setting it raises no change notification, so a bound view sees a
        /// new value only when something else makes it re-read.
        /// </summary>
        public Visibility MainWindowVisibility
        {
            get { return _mainWindowVisibility; }
            set { _mainWindowVisibility = value; }
        }

        /// <summary>
        /// Each request is created in the constructor and raised by a handler. A callback passed to
        /// Raise runs when the dialog bound to that request closes.
        /// </summary>
        public InteractionRequest<INotification> CreateObservationRequest { get; private set; }

        public InteractionRequest<INotification> NotificationRequest { get; private set; }

        public InteractionRequest<INotification> OperatorInfoRequest { get; private set; }

        public InteractionRequest<INotification> CustomerInfoRequest { get; private set; }

        public InteractionRequest<INotification> CompanyInfoRequest { get; private set; }

        public InteractionRequest<INotification> SettingsRequest { get; private set; }

        public InteractionRequest<INotification> ProjectInfoRequest { get; private set; }

        public InteractionRequest<INotification> LiveVideoStreamRequest { get; private set; }

        public InteractionRequest<INotification> CreateEncoderCalibrationRequest { get; private set; }

        public InteractionRequest<INotification> CreateSlopeCalibrationRequest { get; private set; }

        public InteractionRequest<INotification> CreateMotorSpeedSettingRequest { get; private set; }

     

        /// <summary>
        /// True between the first and second press of the manhole command. The first press arms the
        /// measurement, the second opens the depth dialog, and closing that dialog clears the flag.
        /// </summary>
        public bool ManHoleMeasureStarted { get; set; }

        /// <summary>
        /// Set only by ActiveCanalChangedEvent. The observation commands take the dialog's CanalId
        /// from here, while their begin and end checks read the project service's active canal.
        /// </summary>
        public Canal ActiveCanal { get; set; }


        /// <summary>
        /// Stores the services, builds the commands, subscribes to events, creates the interaction
        /// requests and, when a second screen exists, opens the preview window on it. Command
        /// lambdas only read the requests when they run, by which time the requests below have been
        /// created.
        /// </summary>
        [ImportingConstructor]
        public MainWindowViewModel(IEventAggregator eventAggregator, ICanalService canalService,
            VideoProcessorController videoProcessorController, CanalCreateOrEditViewModel canalCreateOrEditViewModel,
            IControlPanelConnectionService controlPanelConnectionService, VideoSourcePlayer videoSourcePlayer, IProjectService projectService,
            IPreDefinedValueService preDefinedValueService, SettingProvider<CommonSettings> commonSettings)
        {
            CommonSettings = commonSettings.Settings;
            _eventAggregator = eventAggregator;
            this._canalService = canalService;
            _videoProcessorController = videoProcessorController;
            _canalCreateOrEditViewModel = canalCreateOrEditViewModel;
            _controlPanelConnectionService = controlPanelConnectionService;
            _projectService = projectService;
            _videoSourcePlayer = videoSourcePlayer;
            _preDefinedValueService = preDefinedValueService;
            // Goes through the setter, so PositionManuelSetEvent is published with 0 before any of
            // the subscriptions below exist.
            CanalPosition = 0;
            // Every command assigned here is a DelegateCommand with only an execute delegate. It
            // therefore stays enabled, and each handler checks the active canal or the connection
            // status itself.
            AddNewCanalCommand = new DelegateCommand(OnAddNewCanal);
            ManHoleMeasureCommand = new DelegateCommand(OnManHoleMeasure);
            ShowOsdInfoCommand = new DelegateCommand(OnShowOsdInfoCommand);
            StreetPictureCommand = new DelegateCommand(OnStreetPictureCommand);
            CanalBeginCommand = new DelegateCommand(OnCanalBeginCommand);
            CanalEndCommand = new DelegateCommand(OnCanalEndCommand);
            TextObservationCommand = new DelegateCommand(OnTextObservationCommand);
            PictureObservationCommand = new DelegateCommand(OnPictureObservationCommand);
            OperatorInfoCommand = new DelegateCommand(OnOperatorInfo);
            CustomerInfoCommand = new DelegateCommand(OnCustomerInfo);
            CompanyInfoCommand = new DelegateCommand(OnCompanyInfo);
            SettingsCommand = new DelegateCommand(OnSettings);
            CanalDeflectionCommand = new DelegateCommand(OnCanalDeflection);
            PdfReportCommand = new DelegateCommand(OnPdfReport);
            SlopeChartCommand = new DelegateCommand(OnSlopeChart);
            CanalCrackCommand = new DelegateCommand(OnCanalCrack);
            ProjectInfoCommand = new DelegateCommand(OnProjectInfo);
            OverViewReportCommand = new DelegateCommand(OnOverViewReport);
            ProgressReportCommand = new DelegateCommand(OnProgressReport);
            EncoderCalibrationCommand = new DelegateCommand(OnEncoderCalibrationCommand);
            SlopeCalibrationCommand = new DelegateCommand(OnSlopeCalibrationCommand);
            SetMotorSpeedCommand = new DelegateCommand(OnMotorSpeedSet);
            // Resets the device position, then clears the stored sensor data of the active canal,
            // but only when a canal is active and its SensorData is not null. The lambda uses the
            // constructor's projectService argument, the same instance that is stored in
            // _projectService.
            PositionResetCommand = new DelegateCommand(() =>
            {
                _controlPanelConnectionService.ResetPosition();

                var canal = projectService.GetActiveCanal();

                if (canal != null && canal.SensorData != null)
                {
                    _canalService.ClearCanalSensorData(canal.Id);
                }
            });
        

            // Recording start, pause and stop only raise a change for IsSlopeStarted so the view
            // re-reads the project service's flag; none of them changes the flag here.
            this._eventAggregator.GetEvent<VideoSourceRecStartEvent>().Subscribe(e =>
            {
                OnPropertyChanged("IsSlopeStarted");
            });

            this._eventAggregator.GetEvent<VideoSourceRecPauseEvent>().Subscribe(e =>
            {
                OnPropertyChanged("IsSlopeStarted");
            });

            this._eventAggregator.GetEvent<VideoSourceRecStopEvent>().Subscribe(e =>
            {
                OnPropertyChanged("IsSlopeStarted");
            });


            LiveVideoStreamCommand = new DelegateCommand(() =>
            {
                // The live stream popup gets only a title, and no callback is passed for its
                // close.
                LiveVideoStreamRequest.Raise(new CustomPopupWindowRequest() { Title = "Canli Yayin" });
            });



            // Lets other parts switch the tab. Assigning through the property also runs the tab 1
            // canal editor preparation.
            this._eventAggregator.GetEvent<ChangeTabIndexEvent>().Subscribe((e) =>
            {
                TabSelectedIndex = e;
            });

            // Keeps ControlPanelConnectionStatus in step with the connection reports. The handlers
            // that need a connection read the backing field.
            this._eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Subscribe((e) =>
            {
                ControlPanelConnectionStatus = e;
            });

            this._eventAggregator.GetEvent<CanalDetailCreatedEvent>().Subscribe((e) =>
            {
                // Saving an end record stops slope measuring. The setter writes the project
                // service flag without notifying, which is why the notification follows it.
                if (e.CanalDetailType == CanalDetailType.ExitFlueObservation)
                {
                    IsSlopeStarted = false;
                    OnPropertyChanged("IsSlopeStarted");
                }
            });



            this._eventAggregator.GetEvent<ActiveCanalChangedEvent>().Subscribe((canal) =>
            {
                ActiveCanal = canal;
              
            });

            // Device updates bypass the CanalPosition setter. Going through it would publish
            // PositionManuelSetEvent and treat every reported position as a manual one.
            this._eventAggregator.GetEvent<PositionChangedEvent>().Subscribe((p) =>
            {
                _canalPosition = p;
                OnPropertyChanged("CanalPosition");
            });

            // A creating event is answered like the picture observation button, so the same begin
            // and end checks and the same dialog apply.
            this._eventAggregator.GetEvent<CanalDetailCreatingEvent>().Subscribe((c) =>
            {
                OnPictureObservationCommand();
            });


            // Deleting the active project sends the user back to the backstage on menu tab 0.
            this._eventAggregator.GetEvent<ActiveProjectDeletedEvent>().Subscribe(OnActiveProjectDeleted);

            CreateObservationRequest = new InteractionRequest<INotification>();
            NotificationRequest = new InteractionRequest<INotification>();
            OperatorInfoRequest = new InteractionRequest<INotification>();
            CustomerInfoRequest = new InteractionRequest<INotification>();
            CompanyInfoRequest = new InteractionRequest<INotification>();
            SettingsRequest = new InteractionRequest<INotification>();
            ProjectInfoRequest = new InteractionRequest<INotification>();
            LiveVideoStreamRequest = new InteractionRequest<INotification>();
            CreateEncoderCalibrationRequest = new InteractionRequest<INotification>();
            CreateSlopeCalibrationRequest = new InteractionRequest<INotification>();
            CreateMotorSpeedSettingRequest = new InteractionRequest<INotification>();

            // The initial value comes from the video processor controller, which stays the owner
            // of the flag.
            ShowOsdInfo = _videoProcessorController.ShowOsdInfo;


            // The first non-primary screen, if there is one, gets the preview window sized to its
            // working area. With only one screen no preview window is opened here.
            var secondMonitor = Screen.AllScreens.Where(s => !s.Primary).FirstOrDefault();
            if (secondMonitor != null)
            {
                // The window is shown before it is placed. If it has not loaded yet, its startup
                // location is switched to manual so the Left and Top set below apply. Maximizing
                // is applied only to a loaded window.
                var previewWindow = CommonServiceLocator.ServiceLocator.Current.GetInstance<Preview>();
                previewWindow.Show();
                if (!previewWindow.IsLoaded)
                    previewWindow.WindowStartupLocation = WindowStartupLocation.Manual;

                System.Drawing.Rectangle r = secondMonitor.WorkingArea;
                previewWindow.Left = r.Left;
                previewWindow.Top = r.Top;
                previewWindow.Width = r.Width;
                previewWindow.Height = r.Height;
                if (previewWindow.IsLoaded)
                    previewWindow.WindowState = WindowState.Maximized;
            }



            OnPropertyChanged("");
        }

        /// <summary>
        /// Writes a progress workbook for the active project, covering the ids of all its canals.
        /// The writer is built before the try, so only exceptions from WriteProgress are turned
        /// into an error dialog that shows the exception message.
        /// </summary>
        private void OnProgressReport()
        {
            ExcelWriterService writer = new ExcelWriterService(_projectService.ActiveProject, _projectService.ActiveProject.Canal.Select(s => s.Id).ToList());
            try
            {
                writer.WriteProgress();
            }
            catch (Exception e)
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Hata",
                    Content = e.Message,
                    ConfirmButtonText = "Tamam"
                });
            }
        }

        /// <summary>
        /// Reopens the backstage and selects menu tab 0. Setting BackStageIsOpen to true also
        /// reloads the project list, and while the service reports no active project the backstage
        /// cannot be closed. The explicit notifications matter because SetProperty skips one when
        /// the value was already true, and ActiveMenuTab's setter never raises one.
        /// </summary>
        private void OnActiveProjectDeleted(Project project)
        {
            BackStageIsOpen = true;
            OnPropertyChanged("BackStageIsOpen");
            ActiveMenuTab = 0;
            OnPropertyChanged("ActiveMenuTab");
        }

        /// <summary>
        /// Same pattern as the progress report, but it asks the writer for the overview.
        /// </summary>
        private void OnOverViewReport()
        {
            ExcelWriterService writer = new ExcelWriterService(_projectService.ActiveProject, _projectService.ActiveProject.Canal.Select(s => s.Id).ToList());
            try
            {
                writer.WriteOverview();
            }
            catch (Exception e)
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Hata",
                    Content = e.Message,
                    ConfirmButtonText = "Tamam"
                });
            }
        }

        /// <summary>
        /// Puts the active project object itself into the notification, so the project info popup
        /// works on that instance.
        /// </summary>
        private void OnProjectInfo()
        {
            ProjectInfoRequest.Raise(new ProjectInfoEditNotification() { Title = "Proje Bilgileri", Project = _projectService.ActiveProject });
        }

        /// <summary>
        /// Builds a PDF writer for all canals of the active project, but asks it for the slope
        /// chart of the active project and the active canal only. Any exception from ShowSlopeChart
        /// is shown in an error dialog.
        /// </summary>
        private void OnSlopeChart()
        {
            PdfWriterService writer = new PdfWriterService(_projectService.ActiveProject,
                _projectService.ActiveProject.Canal.Select(s => s.Id).ToList(), _canalService);

            try
            {
                writer.ShowSlopeChart(_projectService.ActiveProject, _projectService.GetActiveCanal());
            }
            catch (Exception e)
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Hata",
                    Content = e.Message,
                    ConfirmButtonText = "Tamam"
                });
            }
        }

        /// <summary>
        /// Writes the full PDF report for the active project's canals, with the canal service
        /// passed in. Exceptions from Write become an error dialog.
        /// </summary>
        private void OnPdfReport()
        {
            PdfWriterService writer = new PdfWriterService(_projectService.ActiveProject, _projectService.ActiveProject.Canal.Select(s=>s.Id).ToList(),_canalService);
            try
            {
                writer.Write();
            }
            catch (Exception e)
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Hata",
                    Content = e.Message,
                    ConfirmButtonText = "Tamam"
                });
            }
        }

        /// <summary>
        /// Opens the settings popup. The close callback is empty, so nothing here is refreshed
        /// after it closes.
        /// </summary>
        private void OnSettings()
        {
            SettingsRequest.Raise(new CustomPopupWindowRequest() { Title = "Ayarlar & Tanımalamalar" }, (INotification c) =>
            {
                
            });
        }

        /// <summary>
        /// Deflection measuring is allowed only on a selected canal that has a begin record and no
        /// end record yet. The drawing tools view model from the service locator is set to
        /// deflection mode with no captured image, and ShowDialog blocks until the window is
        /// closed.
        /// </summary>
        private void OnCanalDeflection()
        {
            var canal = _projectService.GetActiveCanal();
            if (canal != null)
            {
                if (!canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.EntryFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı yapılmış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                if (canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                DrawingToolsWindow drawingToolsWindow = new DrawingToolsWindow();
                var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<DrawingToolsViewModel>();
                vm.ObservationType = CanalDetailType.CanalDeflectionMeasure;
                vm.CaptureImageSource = null;
                drawingToolsWindow.ShowDialog();
            }
            else
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz.",
                    Content = "Kanal sehim ölçebilmek için kanal başı yapılmış bir kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
            }
        }

        /// <summary>
        /// Uses the same checks as the deflection measurement, with the drawing tools set to crack
        /// mode. Show returns at once, so this window stays open beside the main window instead of
        /// blocking it.
        /// </summary>
        private void OnCanalCrack()
        {
            var canal = _projectService.GetActiveCanal();
            if (canal != null)
            {
                if (!canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.EntryFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı yapılmış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                if (canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                DrawingToolsWindow drawingToolsWindow = new DrawingToolsWindow();
                var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<DrawingToolsViewModel>();
                vm.ObservationType = CanalDetailType.CanalCrackMeasure;
                vm.CaptureImageSource = null;
                drawingToolsWindow.Show();
            }
            else
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz.",
                    Content = "Kanal çatlak ölçebilmek için kanal başı yapılmış bir kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
            }
        }

        /// <summary>
        /// The company, operator and customer popups each get only a title, and nothing runs when
        /// they close.
        /// </summary>
        private void OnCompanyInfo()
        {
            CompanyInfoRequest.Raise(new CustomPopupWindowRequest() { Title = "Firma Bilgileri" });
        }

        private void OnOperatorInfo()
        {
            OperatorInfoRequest.Raise(new CustomPopupWindowRequest() { Title = "Operatör Bilgileri" });
        }

        private void OnCustomerInfo()
        {
            CustomerInfoRequest.Raise(new CustomPopupWindowRequest() { Title = "Müşteri Bilgileri" });
        }




        /// <summary>
        /// A text comment follows the rule for records inside a canal: a begin record must exist
        /// and there must be no end record yet.
        /// </summary>
        private void OnTextObservationCommand()
        {
            var canal = _projectService.GetActiveCanal();
            if (canal != null)
            {
                if (!canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.EntryFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı yapılmış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                if (canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }
                
                // The canal id comes from ActiveCanal rather than from the canal checked above.
                // The empty callback means nothing happens here when the dialog closes.
                CreateObservationRequest.Raise(new CreateObservationNotification()
                {
                    Title = "Yorum",
                    NotificationType = CanalDetailType.TextObservation,
                    CanalId = ActiveCanal.Id
                }, notification => { });
            }
            else
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz.",
                    Content = "Kanal sonu yapabilmek için kanal başı yapılmış bir kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
            }

        }

        /// <summary>
        /// Also runs when a CanalDetailCreatingEvent arrives. The checks match the text comment,
        /// but the dialog opens as a picture observation.
        /// </summary>
        private void OnPictureObservationCommand()
        {
            var canal = _projectService.GetActiveCanal();
            if (canal != null)
            {
                if (!canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.EntryFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı yapılmış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                if (canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }
                
                CreateObservationRequest.Raise(new CreateObservationNotification()
                {
                    Title = "Resim Yorum",
                    NotificationType = CanalDetailType.PictureObservation,
                    CanalId = ActiveCanal.Id
                }, notification => { });
            }
            else
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz.",
                    Content = "Kanal sonu yapabilmek için kanal başı yapılmış bir kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
            }
        }


        /// <summary>
        /// Needs a control panel connection, judged by the last reported status. The callback runs
        /// when the calibration popup closes and raises a change notification.
        /// </summary>
        private void OnEncoderCalibrationCommand()
        {
            if (!_controlPanelConnectionStatus)
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Hata",
                    Content = "Kontrol paneli ile bağlantı kurulamıyor.",
                    ConfirmButtonText = "Tamam"

                });
                return;
            }

            CreateEncoderCalibrationRequest.Raise(new CustomPopupWindowRequest()
            {
                Title = "Enkoder Kalibrasyonu"
            }, (INotification c) =>
            {
                OnPropertyChanged("");
            });
        }


        /// <summary>
        /// After the connection check, slope measuring is started on the control panel before the
        /// calibration popup opens. Change notifications are raised both before the popup opens and
        /// after it closes.
        /// </summary>
        private void OnSlopeCalibrationCommand()
        {
            if (!_controlPanelConnectionStatus)
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Hata",
                    Content = "Kontrol paneli ile bağlantı kurulamıyor.",
                    ConfirmButtonText = "Tamam"

                });
                return;
            }

            _controlPanelConnectionService.StartSlope();
            OnPropertyChanged("");

            CreateSlopeCalibrationRequest.Raise(new CustomPopupWindowRequest()
            {
                Title = "Eğim Sensör Kalibrasyonu"
            }, (INotification c) =>
            {

                OnPropertyChanged("");
            });
        }


        /// <summary>
        /// Same connection check as the calibrations, then the motor speed popup, with a change
        /// notification raised when it closes.
        /// </summary>
        private void OnMotorSpeedSet()
        {
            if (!_controlPanelConnectionStatus)
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Hata",
                    Content = "Kontrol paneli ile bağlantı kurulamıyor.",
                    ConfirmButtonText = "Tamam"

                });
                return;
            }

            CreateMotorSpeedSettingRequest.Raise(new CustomPopupWindowRequest()
            {
                Title = "Motor Hız Ayarı"
            }, (INotification c) =>
            {
                OnPropertyChanged("");
            });
        }


        /// <summary>
        /// The end record is allowed only after a begin record and only once per canal. Once the
        /// end record is saved, the callback stores the current device position as the canal
        /// length, so the length reflects the robot position when the dialog closes.
        /// </summary>
        private void OnCanalEndCommand()
        {
            var canal = _projectService.GetActiveCanal();
            if (canal != null)
            {
                if (!canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.EntryFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı yapılmış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"
                    });
                    return;
                }

                if (canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"
                    });
                    return;
                }

                // The dialog's CanalId comes from ActiveCanal, while the length in the callback is
                // written to the canal fetched at the start of this method.
                CreateObservationRequest.Raise(new CreateObservationNotification()
                {
                    Title = "Kanal Sonu",
                    NotificationType = CanalDetailType.ExitFlueObservation,
                    CanalId = ActiveCanal.Id
                }, notification =>
                {
                    // This runs on every close of the dialog, so the canal length is written
                    // only when the end record was saved, not when the dialog was cancelled.
                    if ((notification as Confirmation).Confirmed)
                    {
                        canal.Meter = _controlPanelConnectionService.Position;
                        _canalService.Update(canal);
                    }
                });
            }
            else
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz.",
                    Content = "Kanal sonu yapabilmek için kanal başı yapılmış bir kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
            }

        }

        /// <summary>
        /// A begin record may be added only once and never after an end record, so a canal moves
        /// through begin, inner records and end in that order. Its close callback is empty.
        /// </summary>
        private void OnCanalBeginCommand()
        {
            var canal = _projectService.GetActiveCanal();

            if (canal != null)
            {
                if (canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.EntryFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                if (canal.CanalDetail.Any(s=>s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }
                

                CreateObservationRequest.Raise(new CreateObservationNotification()
                {
                    Title = "Kanal Başı",
                    NotificationType = CanalDetailType.EntryFlueObservation,
                    CanalId = ActiveCanal.Id
                }, notification =>
                {
                    
                });
            }
            else
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz.",
                    Content = "Kanal başı yapabilmek için önce kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
            }
        }

        /// <summary>
        /// Street pictures belong before the canal is entered, so they are refused once a begin or
        /// an end record exists.
        /// </summary>
        private void OnStreetPictureCommand()
        {
            var canal = _projectService.GetActiveCanal();

            if (canal != null)
            {
                if (
                    canal.CanalDetail.Any(
                        s =>
                            s.CanalDetailType == CanalDetailType.EntryFlueObservation ||
                            s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı veya sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"

                    });
                    return;
                }

                CreateObservationRequest.Raise(new CreateObservationNotification()
                {
                    Title = "Sokak Resmi",
                    NotificationType = CanalDetailType.StreetPicture,
                    CanalId = ActiveCanal.Id
                }, notification =>
                {
                });
            }
            else
            {
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz.",
                    Content = "Sokak resmi eklemek için önce kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
            }
        }

        /// <summary>
        /// The controller holds the real flag. It is flipped there first and then copied, so the
        /// bound value matches the controller after each press.
        /// </summary>
        private void OnShowOsdInfoCommand()
        {
            _videoProcessorController.ShowOsdInfo = !_videoProcessorController.ShowOsdInfo;
            ShowOsdInfo = _videoProcessorController.ShowOsdInfo;
        }

        /// <summary>
        /// A two-press flow. For example, with ActiveCanal Id 7 and no begin or end record, the
        /// first press sets ManHoleMeasureStarted and the second opens the depth dialog for canal
        /// 7. Closing that dialog, saved or not, clears the flag so the next press arms again. With
        /// ActiveCanal missing or Id 0, the first press only resets ManHoleButtonState.
        /// </summary>
        private void OnManHoleMeasure()
        {
            var canal = _projectService.GetActiveCanal();

            if (canal != null)
            {
                // Manhole depth is refused once a begin or an end record exists. Both flags are
                // reset so the next attempt starts unarmed.
                if (
                    canal.CanalDetail.Any(
                        s =>
                            s.CanalDetailType == CanalDetailType.EntryFlueObservation ||
                            s.CanalDetailType == CanalDetailType.ExitFlueObservation))
                {
                    NotificationRequest.Raise(new CustomConfirmation()
                    {
                        Title = "Hata",
                        Content = "Daha önce kanal başı veya sonu yapılmamış olması gerekmektedir.",
                        ConfirmButtonText = "Tamam"
                    });
                    ManHoleButtonState = false;
                    ManHoleMeasureStarted = false;
                    return;
                }

                if (!ManHoleMeasureStarted)
                {
                    if (ActiveCanal != null && ActiveCanal.Id > 0)
                    {
                        ManHoleMeasureStarted = true;
                    }
                    else
                    {
                        ManHoleButtonState = false;
                    }
                }
                else
                {
                    // If ActiveCanal has lost its positive Id between the presses, nothing happens
                    // and the flag stays set.
                    if (ActiveCanal != null && ActiveCanal.Id > 0)
                    {
                        CreateObservationRequest.Raise(new CreateObservationNotification()
                        {
                            Title = "Baca Derinliği",
                            NotificationType = CanalDetailType.ManHoleMeasure,
                            CanalId = ActiveCanal.Id
                        }, notification =>
                        {
                            ManHoleMeasureStarted = false;
                        });
                    }
                }
            }
            else
            {
                // With no active canal the button state is reset, but ManHoleMeasureStarted is
                // left as it was.
                NotificationRequest.Raise(new CustomConfirmation()
                {
                    Title = "Kanal Seçiniz",
                    Content = "Baca derinliği eklemek için önce kanal seçin.",
                    ConfirmButtonText = "Tamam"

                });
                ManHoleButtonState = false;
            }
        }

        /// <summary>
        /// Setting TabSelectedIndex to 1 already hands the editor the active canal when its Id is
        /// positive. The fresh canal assigned afterwards replaces it, so adding always starts from
        /// a blank canal dated today with Meter 0.
        /// </summary>
        private void OnAddNewCanal()
        {
            TabSelectedIndex = 1;
         
            var canal = new Canal()
            {
                Date = DateTime.Now.Date,
                Meter = 0
            };

            _canalCreateOrEditViewModel.Canal = canal;
        }
    }
}
