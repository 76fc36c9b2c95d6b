/*
 * Feeds the video player's header with project length figures and turns the start and stop buttons
 * into recording events. Totals are recomputed from the active project's canals whenever sensor
 * data arrives. The day total is computed on read and re-announced on project changes and canal
 * updates. Recording control works only by publishing start, pause or stop events that carry the
 * active canal, and the actual handling happens in the subscribers.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.ModelExtension;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Controller;
using System.Collections.Generic;
using CommonServiceLocator;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class VideoPlayerViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ICanalService _canalService;
        private readonly IProjectService _projectService;

        private readonly VideoProcessorController _videoProcessorController;

        public ICommand StartVideoSourceCommand { get; set; }
        public ICommand StopVideoSourceCommand { get; set; }

        private bool _isRecords;
        private double _lastCanalLength;

        private double _projectTotalLength;

        public string HeaderInfo { get; set; }

        public bool IsRecords
        {
            get { return _isRecords; }
            set { SetProperty(ref _isRecords, value); }
        }

        public double LastCanalLength
        {
            get { return _lastCanalLength; }
            set { SetProperty(ref _lastCanalLength, value); }
        }

        public double ProjectTotalLength
        {
            get { return _projectTotalLength; }
            set { SetProperty(ref _projectTotalLength, value); }
        }

        public double DayEndTotalLength
        {
            get
            {
                // Sums Meter over canals dated today, using the clock at read time; with no active
                // project the result is 0. For example, canals of 12.5 and 30 meters dated today
                // give 42.5.
                double result = 0;
                if (_projectService.ActiveProject != null)
                    result = _projectService.ActiveProject.Canal.Where(s => s.Date == System.DateTime.Now.Date).Sum(s => s.Meter);
                return result;
            }
        }

        public List<Canal> CanalList { get; set; }

        [ImportingConstructor]
        public VideoPlayerViewModel(IEventAggregator eventAggregator
            , ICanalService canalService
            , IProjectService projectService
            , VideoProcessorController videoProcessorController
            )
        {
            _eventAggregator = eventAggregator;
            _videoProcessorController = videoProcessorController;
            _canalService = canalService;
            _projectService = projectService;

            HeaderInfo = "Video";

            StartVideoSourceCommand = new DelegateCommand(OnStartVideoRecord);
            StopVideoSourceCommand = new DelegateCommand(OnStopVideoRecord);


            _eventAggregator.GetEvent<NewSensorDataEvent>().Subscribe(OnNewSensorData);
            // These two events only raise DayEndTotalLength's change so bindings re-read the
            // getter; neither one recomputes the other totals.
            _eventAggregator.GetEvent<CanalUpdatedEvent>().Subscribe(OnCanalUpdated);
           _eventAggregator.GetEvent<ActiveProjectChangedEvent>().Subscribe(OnProjectChanged);

            // Called once with null to fill the totals from the project active at construction;
            // the data argument is never read.
            OnNewSensorData(null);
        }

        private void OnProjectChanged(Project project)
        {
            OnPropertyChanged("DayEndTotalLength");
        }


        private void OnCanalUpdated(Canal canal)
        {
            OnPropertyChanged("DayEndTotalLength");
        }

        private void OnNewSensorData(SensorData data)
        {
            //check that there is active project 
            if (_projectService.ActiveProject == null)
                return;

            //check or Refresh project's canal list 
            var canalList = _projectService.ActiveProject.Canal;

            if (canalList == null)
                return;

            // An empty canal list gives a total of 0.
            ProjectTotalLength = canalList.Select(s => s.Meter).DefaultIfEmpty(0).Sum();
            // The last canal is the one with the highest Id among those that have an entry
            // observation detail. For example, with Ids 3, 7 and 9 where only 3 and 7 have one,
            // canal 7 is taken.
            var lastCanal = canalList.Where(s => s.CanalDetail.Any(t => t.CanalDetailType == CanalDetailType.EntryFlueObservation))
                .OrderByDescending(s => s.Id).FirstOrDefault();

            // With no such canal, LastCanalLength keeps its previous value instead of being reset.
            if (lastCanal != null)
            {
                LastCanalLength = lastCanal.Meter;
            }
        }

        private void OnStartVideoRecord()
        {
            var videoProcessorController = ServiceLocator.Current.GetInstance<VideoProcessorController>();
            // Pause is published only when the processor is already recording and IsRecords is
            // false. Every other case, including not recording at all, publishes a start.
            if (videoProcessorController.IsRecording && !IsRecords)
            {
                _eventAggregator.GetEvent<VideoSourceRecPauseEvent>().Publish(_projectService.GetActiveCanal());
            }
            else
            {
                _eventAggregator.GetEvent<VideoSourceRecStartEvent>().Publish(_projectService.GetActiveCanal());
            }
        }

        private void OnStopVideoRecord()
        {
            // IsRecords is cleared before the stop event goes out, so a later start press is
            // treated as a pause only if the processor still reports recording.
            IsRecords = false;
            _eventAggregator.GetEvent<VideoSourceRecStopEvent>().Publish(_projectService.GetActiveCanal());
        }

    }
}
