/*
 * Backs a view that shows the active project's canals and the active canal's detail rows as two
 * grids, each padded with blank rows up to ten. Both grid sources are rebuilt from the canal
 * service on every read. Handlers for aggregator events (project or canal changed, created or
 * updated, detail created, selection moved) therefore reload the active project through the
 * project service and raise change notifications so the view reads the grids again. The active
 * canal is held both in _activeCanal and in the project service, and setting ActiveCanal pushes it
 * to the service. Grid commands delete rows after a confirmation dialog, open picture or video
 * viewers through interaction requests, or save the current video frame into an empty picture
 * slot.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Infrastructure.Notifications;
using static RenriNix.Desktop.Infrastructure.Utils;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Controller;
using RenriNix.Desktop.VideoSource.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CanalListViewModel : BindableBase
    {
        #region Field

        private readonly IEventAggregator _eventAggregator;
        private readonly IProjectService _projectService;
        private readonly ICanalService _canalService;
        /// <summary>
        /// Supplies the live video frame that CaptureImageSource returns when an empty picture slot
        /// is filled.
        /// </summary>
        private readonly VideoSourcePlayer _videoSourcePlayer;
        /// <summary>
        /// Its IsRecording flag, read through IsRecord, blocks OnCanalSelectionChange while a
        /// recording runs.
        /// </summary>
        private readonly VideoProcessorController _videoProcessorController;

        #endregion Field

        #region Properties

        public ICommand RaiseSelectedCanalChangedCommand { get; set; }
        public ICommand CheckBoxClickCommand { get; set; }
        public ICommand Picture1DoubleClickCommand { get; set; }
        public ICommand Picture2DoubleClickCommand { get; set; }
        public ICommand DeleteCanalDetailCommand { get; set; }
        public ICommand DeleteCanalCommand { get; set; }
        public ICommand VideoDoubleClickCommand { get; set; }

        /// <summary>
        /// Raised with a CustomConfirmation before any delete; the callback deletes only when
        /// Confirmed is true.
        /// </summary>
        public InteractionRequest<IConfirmation> ConfirmationRequest { get; private set; }
        public InteractionRequest<INotification> CanalDetailPictureViewerRequest { get; private set; }
        public InteractionRequest<INotification> CanalDetailVideoPlayerRequest { get; private set; }

        /// <summary>
        /// Builds a new list on each read: the active project's saved canals in ascending Id order,
        /// then blank rows so the grid shows at least ten. For example, 3 saved canals give 3 + 7
        /// rows, and 12 give 12 rows with no blanks. With no active project the list is empty.
        /// </summary>
        public List<Canal> CanalListDataSource
        {
            get
            {
                Project project = _projectService.ActiveProject;
                List<Canal> list = new List<Canal>();

                if (project != null)
                {
                    var defaultRow = 10;
                    // This is a deferred ordering, so the foreach and each Count() below enumerate
                    // and sort the service's result again.
                    var canals = _canalService.GetAllByProjectId(project.Id).OrderBy(s => s.Id);

                    foreach (var item in canals)
                    {
                        // Matches by Id, not by reference. The newly loaded instance replaces
                        // _activeCanal and is flagged Active, so the selection carries over the
                        // reload and the view learns that ActiveCanal now points to a different
                        // object. An active canal with Id 0 or less never matches.
                        if (_activeCanal != null && _activeCanal.Id > 0 && item.Id == _activeCanal.Id)
                        {
                            item.Active = true;
                            _activeCanal = item;
                            OnPropertyChanged(nameof(ActiveCanal));
                        }
                        list.Add(item);
                    }
                    if (canals.Count() < 10)
                    {
                        defaultRow = 10 - canals.Count();

                        for (int i = 0; i < defaultRow; i++)
                        {
                            // No Id is set on these placeholders, so they fail the Id > 0 checks
                            // that other members use to tell saved canals from blank rows.
                            list.Add(new Canal() { Date = DateTime.Now.Date, Meter = 0, EntryFlue = "", ExitFlue = "", FlowDirection = "", DuctDiameter = "", DuctType = "", Street = "" });
                        }
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Reads the active canal from the project service, refreshes its details from the canal
        /// service and pads with empty CanalDetail rows to ten. For example, 4 details give 4 + 6
        /// rows. With no active canal the result is ten empty rows.
        /// </summary>
        public List<CanalDetail> CanalDetailListDataSource
        {
            get
            {
                int rowCountWillBeAdd = 0;

                List<CanalDetail> list = new List<CanalDetail>();
                Canal canal = _projectService.GetActiveCanal();

                if (canal != null)
                {
                    // The fetched list is stored on the canal object itself, not only copied into
                    // the list returned here.
                    canal.CanalDetail = _canalService.GetCanalDetailsByCanalId(canal.Id);

                    if (canal.CanalDetail.Count < 10)
                    {
                        rowCountWillBeAdd = 10 - canal.CanalDetail.Count;
                    }

                    list.AddRange(canal.CanalDetail);

                    for (int i = 0; i < rowCountWillBeAdd; i++)
                    {
                        list.Add(new CanalDetail());
                    }
                }
                else
                {
                    for (int i = 0; i < 10; i++)
                    {
                        list.Add(new CanalDetail());
                    }
                }

                return list;
            }
            set
            {
                SetProperty(ref _activeCanalDetails, value);
            }
        }

        /// <summary>
        /// Never returns null: a blank Canal is created on the first read when none is set. The
        /// setter ignores null and ignores a canal with the same Id as the current one, so
        /// SetActiveCanal is not called again. The setter raises no change notification itself,
        /// which is why callers follow it with OnPropertyChanged for ActiveCanal.
        /// </summary>
        public Canal ActiveCanal
        {
            get
            {
                if (_activeCanal == null)
                {
                    _activeCanal = new Canal();
                }
                return _activeCanal;
            }
            set
            {
                if (value != null)
                {
                    if (_activeCanal.Id != value.Id)
                    {
                        _activeCanal = value;
                        _projectService.SetActiveCanal(_activeCanal);
                    }
                }
            }
        }

        /// <summary>
        /// True only when every saved canal (Id &gt; 0) of the active project is selected, and
        /// false with no project. With no saved canals, All over the empty set gives true. The
        /// setter sets IsSelected on every canal in the project's collection and raises no
        /// notification.
        /// </summary>
        public bool CheckAllState
        {
            get
            {
                if (_projectService.ActiveProject != null)
                {
                    return _projectService.ActiveProject.Canal.Where(s => s.Id > 0).All(c => c.IsSelected);
                }
                return false;
            }
            set
            {
                if (_projectService.ActiveProject != null)
                {
                    foreach (var item in _projectService.ActiveProject.Canal)
                    {
                        item.IsSelected = value;
                    }
                }
            }
        }

        /// <summary>
        /// Video kaydı yapıp yapmadığına dair bilgi verir.
        /// </summary>
        public bool IsRecord
        {
            get
            {
                return _videoProcessorController.IsRecording;
            }
        }

        public System.Windows.Media.Imaging.BitmapImage CaptureImageSource
        {
            get
            {
                // Grabs the frame at the moment of reading; this frame is saved when an empty
                // picture slot is double-clicked.
                return _videoSourcePlayer.GetCurrentVideoFrame();
            }
        }

        private List<CanalDetail> _activeCanalDetails;
        /// <summary>
        /// Backing field for ActiveCanal; CanalListDataSource also rebinds it to the reloaded
        /// instance with the same Id.
        /// </summary>
        public Canal _activeCanal;

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Wires the commands, subscribes each handler to its aggregator event and creates the
        /// three interaction requests the view binds to.
        /// </summary>
        [ImportingConstructor]
        public CanalListViewModel(IEventAggregator eventAggregator, IProjectService projectService, ICanalService canalService, VideoProcessorController videoProcessorController, VideoSourcePlayer videoSourcePlayer)
        {
            _eventAggregator = eventAggregator;
            _projectService = projectService;
            _canalService = canalService;
            _videoSourcePlayer = videoSourcePlayer;
            _videoProcessorController = videoProcessorController;

            // The delete commands receive the grid itself as their parameter and act on its
            // SelectedItem.
            DeleteCanalDetailCommand = new DelegateCommand<DataGrid>(OnDeleteCanalDetail);
            DeleteCanalCommand = new DelegateCommand<DataGrid>(OnDeleteCanal);

            // Only raises a change for CheckAllState, so bindings re-read it after a row check box
            // is clicked.
            CheckBoxClickCommand = new DelegateCommand(() =>
            {
                OnPropertyChanged("CheckAllState");
            });

            Picture1DoubleClickCommand = new DelegateCommand<CanalDetail>(OnPicture1DoubleClick);
            Picture2DoubleClickCommand = new DelegateCommand<CanalDetail>(OnPicture2DoubleClick);
            VideoDoubleClickCommand = new DelegateCommand<CanalDetail>(OnVideoDoubleClick);

            // Prism's default subscription is used here: handlers run on the publisher's thread.
            _eventAggregator.GetEvent<ActiveProjectChangedEvent>().Subscribe(OnActiveProjectChanged);
            _eventAggregator.GetEvent<ActiveCanalChangedEvent>().Subscribe(OnActiveCanalChanged);
            _eventAggregator.GetEvent<CanalCreatedEvent>().Subscribe(OnCanalCreated);
            _eventAggregator.GetEvent<CanalUpdatedEvent>().Subscribe(OnCanalUpdated);
            _eventAggregator.GetEvent<CanalDetailCreatedEvent>().Subscribe(OnCanalDetailCreated);
            _eventAggregator.GetEvent<MoveCanalSelectionEvent>().Subscribe(OnCanalSelectionChange);

            CanalDetailPictureViewerRequest = new InteractionRequest<INotification>();
            ConfirmationRequest = new InteractionRequest<IConfirmation>();
            CanalDetailVideoPlayerRequest = new InteractionRequest<INotification>();
        }

        #endregion Constructor

        #region Method
        /// <summary>
        /// Both grids depend on the active project, so both are re-read.
        /// </summary>
        private void OnActiveProjectChanged(Project activeProject)
        {
            OnPropertyChanged("CanalListDataSource");
            OnPropertyChanged("CanalDetailListDataSource");
        }

        private void OnActiveCanalChanged(Canal activeCanal)
        {
            OnPropertyChanged("ActiveCanal");
            OnPropertyChanged("CanalDetailListDataSource");
        }

        /// <summary>
        /// Opens the player only for a row with a positive VideoTime, read as milliseconds into the
        /// active canal's video file. For example, VideoTime 90000 starts playback at 1:30. A null
        /// VideoTime counts as 0 and does nothing. The callback is empty, so closing the player
        /// triggers nothing.
        /// </summary>
        private void OnVideoDoubleClick(CanalDetail canalDetail)
        {
            if (canalDetail != null && canalDetail.VideoTime.GetValueOrDefault() > 0)
            {
                CanalDetailVideoPlayerRequest.Raise(new VideoPlayerNotification()
                {
                    Title = canalDetail.Description,
                    VideoFilePath = ActiveCanal.VideoFilePath,
                    Position = TimeSpan.FromMilliseconds(canalDetail.VideoTime.GetValueOrDefault())
                },
               (notification) =>
               {
               });
            }
        }

        /// <summary>
        /// Only a saved canal (Id &gt; 0) selected in the grid can be deleted; blank rows are
        /// ignored. After confirmation it deletes the canal, reloads the project, refreshes the
        /// canal grid and then makes the nearest lower-Id canal active.
        /// </summary>
        private void OnDeleteCanal(DataGrid canalDataGrid)
        {
            if (canalDataGrid != null && canalDataGrid.SelectedItem != null)
            {
                Canal canal = canalDataGrid.SelectedItem as Canal;

                if (canal != null && canal.Id > 0)
                {
                    //Onay ekranı
                    ConfirmationRequest.Raise(new CustomConfirmation
                    {
                        Content = "Kanal kalıcı olarak siliecektir. Onaylıyor musunuz?",
                        Title = "Onay",
                        CancelButtonText = "İptal",
                        ConfirmButtonText = "Sil",
                    }, c =>
                    {
                        if (c.Confirmed)
                        {
                            _canalService.Delete(canal);
                            _projectService.Reload(_projectService.ActiveProject);
                            OnPropertyChanged("CanalListDataSource");

                            // Picks the largest Id below the deleted one. For example, deleting Id
                            // 7 out of 3, 5, 7 and 9 activates 5. When no Id is lower, the
                            // service's active canal is left unchanged.
                            var activeCanal = _projectService.ActiveProject.Canal.OrderByDescending(s => s.Id).FirstOrDefault(s => s.Id < canal.Id);

                            if (activeCanal != null)
                            {
                                _projectService.SetActiveCanal(activeCanal);
                            }
                            // Raised whether or not a new canal was set, so the view re-reads both
                            // the selection and the detail grid.
                            OnPropertyChanged("ActiveCanal");
                            OnPropertyChanged("CanalDetailListDataSource");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Follows the same confirm-then-delete flow as OnDeleteCanal for a saved detail row (Id
        /// &gt; 0). Only the detail grid is refreshed afterwards, and the active canal stays the
        /// same.
        /// </summary>
        private void OnDeleteCanalDetail(DataGrid canalDetailDataGrid)
        {
            if (canalDetailDataGrid != null && canalDetailDataGrid.SelectedItem != null)
            {
                CanalDetail canalDetail = canalDetailDataGrid.SelectedItem as CanalDetail;

                if (canalDetail != null && canalDetail.Id > 0)
                {
                    //Onay ekranı
                    ConfirmationRequest.Raise(new CustomConfirmation
                    {
                        Content = "Kanal yorumu ve resimleri kalıcı olarak siliecektir. Onaylıyor musunuz?",
                        Title = "Onay",
                        CancelButtonText = "İptal",
                        ConfirmButtonText = "Sil",
                    }, c =>
                    {
                        if (c.Confirmed)
                        {
                            _canalService.DeleteCanalDetail(canalDetail);
                            _projectService.Reload(_projectService.ActiveProject);
                            OnPropertyChanged("CanalDetailListDataSource");
                        }
                    });
                }
            }
        }

        private void OnCanalDetailCreated(CanalDetail canalDetail)
        {
            // A demo licence keeps at most 5 saved observations per canal: the observation that
            // makes the count 6 is deleted straight after creation.
            if (Utils.License.Type == LicenseType.Demo)
            {
                if (_canalService.GetCanalDetailsByCanalId(canalDetail.CanalId).Count(s => s.Id > 0) > 5)
                {
                    _canalService.DeleteCanalDetail(canalDetail);
                }
            }

            // Reload and refresh run for every licence, so the grid shows the new row, or leaves
            // it out again when the demo limit removed it.
            _projectService.Reload(_projectService.ActiveProject);
            OnPropertyChanged("CanalDetailListDataSource");
        }

        /// <summary>
        /// Does nothing while recording or with no project. Next picks the smallest Id above the
        /// active one; a blank ActiveCanal has Id 0, so the first canal is chosen. Previous picks
        /// the largest nonzero Id below the active one, or below int.MaxValue (meaning the last
        /// canal) when no saved canal is active. For example, with Ids 2, 4 and 8 and 4 active,
        /// next gives 8 and previous gives 2. At either end nothing changes.
        /// </summary>
        private void OnCanalSelectionChange(CanalSelectDirection direction)
        {
            if (!IsRecord && _projectService.ActiveProject != null)
            {
                int firstId = 0;

                if (direction == CanalSelectDirection.Next)
                {
                    if (ActiveCanal != null)
                    {
                        firstId = ActiveCanal.Id;
                    }

                    var activeItem = _projectService.ActiveProject.Canal.OrderBy(s => s.Id).FirstOrDefault(s => s.Id > firstId);

                    if (activeItem != null)
                    {
                        // The setter records the choice in the project service, and the explicit
                        // notification follows because the setter raises none.
                        ActiveCanal = activeItem;
                        OnPropertyChanged("ActiveCanal");
                    }
                }
                else
                {
                    firstId = int.MaxValue;
                    if (ActiveCanal != null && ActiveCanal.Id > 0)
                    {
                        firstId = ActiveCanal.Id;
                    }

                    var activeItem = _projectService.ActiveProject.Canal.OrderByDescending(s => s.Id).FirstOrDefault(s => s.Id < firstId && s.Id != 0);

                    if (activeItem != null)
                    {
                        ActiveCanal = activeItem;
                        OnPropertyChanged("ActiveCanal");
                    }
                }
            }
        }

        private void OnCanalCreated(Canal canal)
        {
            // A demo licence keeps at most 3 saved canals per project: the fourth is deleted
            // right after it is created, yet it is still assigned to ActiveCanal below.
            if (Utils.License.Type == LicenseType.Demo)
            {
                if (_canalService.GetAllByProjectId(canal.ProjectId).Count(s => s.Id > 0) > 3)
                {
                    _canalService.Delete(canal);
                }
            }

            // Reload comes first so the new canal is in the refreshed canal grid by the time it
            // becomes active.
            _projectService.Reload(_projectService.ActiveProject);
            OnPropertyChanged("CanalListDataSource");
            ActiveCanal = canal;
            OnPropertyChanged("ActiveCanal");
        }

        private void OnCanalUpdated(Canal canal)
        {
            _projectService.Reload(_projectService.ActiveProject);
            OnPropertyChanged("CanalListDataSource");
            // When the updated canal has the active canal's Id, the setter does nothing, so the
            // service is not told again.
            ActiveCanal = canal;
            OnPropertyChanged("ActiveCanal");
        }
        /// <summary>
        /// A filled Picture1 opens the picture viewer. An empty one instead saves the current video
        /// frame through Utils.SavePicture for the active project and canal, stores the file's full
        /// path on the detail, persists the detail and refreshes the grid.
        /// </summary>
        private void OnPicture1DoubleClick(CanalDetail canalDetail)
        {
            if (canalDetail != null && !string.IsNullOrEmpty(canalDetail.Picture1))
            {
                CanalDetailPictureViewerRequest.Raise(
                  new CreateObservationNotification
                  {
                      Title = canalDetail.Description,
                      CanalId = ActiveCanal.Id,
                      PictureFilePath = canalDetail.Picture1,
                  });
            }
            else if (canalDetail != null && string.IsNullOrEmpty(canalDetail.Picture1))
            {
                var fileInfo = Infrastructure.Utils.SavePicture(_projectService.ActiveProject, _projectService.GetActiveCanal(), canalDetail, CaptureImageSource);

                // The path is recorded only when a file was actually produced on disk; otherwise
                // the detail stays unchanged.
                if (fileInfo != null && fileInfo.Exists)
                {
                    canalDetail.Picture1 = fileInfo.FullName;
                    _canalService.UpdateCanalDetail(canalDetail);
                    _projectService.Reload(_projectService.ActiveProject);
                    OnPropertyChanged("CanalDetailListDataSource");
                }
            }
        }
        /// <summary>
        /// Mirrors OnPicture1DoubleClick for the Picture2 slot; both slots capture from the same
        /// live frame.
        /// </summary>
        private void OnPicture2DoubleClick(CanalDetail canalDetail)
        {
            if (canalDetail != null && !string.IsNullOrEmpty(canalDetail.Picture2))
            {
                CanalDetailPictureViewerRequest.Raise(
                  new CreateObservationNotification
                  {
                      Title = canalDetail.Description,
                      CanalId = ActiveCanal.Id,
                      PictureFilePath = canalDetail.Picture2,
                  });
            }
            else if (canalDetail != null && string.IsNullOrEmpty(canalDetail.Picture2))
            {
                var fileInfo = Infrastructure.Utils.SavePicture(_projectService.ActiveProject, _projectService.GetActiveCanal(), canalDetail, CaptureImageSource);

                if (fileInfo != null && fileInfo.Exists)
                {
                    canalDetail.Picture2 = fileInfo.FullName;
                    _canalService.UpdateCanalDetail(canalDetail);
                    _projectService.Reload(_projectService.ActiveProject);
                    OnPropertyChanged("CanalDetailListDataSource");
                }
            }
        }

        #endregion Method
    }
}
