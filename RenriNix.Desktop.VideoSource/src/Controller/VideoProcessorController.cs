using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Prism.Events;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Views;

namespace RenriNix.Desktop.VideoSource.Controller
{
    /// <summary>
    /// Runs the camera and handles each frame: draws the OSD, writes it into the recording and hands it
    /// to the VideoSourcePlayer. Driven by the VideoSource* events; a recording is one .mp4 in the
    /// canal's folder, named by Project.ActiveVideoFile while it lasts.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class VideoProcessorController
    {
        private readonly IProjectService _projectService;
        private readonly ICanalService _canalService;
        private readonly VideoSourcePlayer _videoSourcePlayer;
        private readonly IFrameSource _frameSource;
        private readonly SettingProvider<VideoPlayerSettings> _videoPlayerSettings;
        private readonly OsdPainter _osd = new OsdPainter();
        private readonly object _sync = new object();
        private VideoRecorder _recorder;
        private Canal _recordCanal;
        private bool _cameraStarted;

        [ImportingConstructor]
        public VideoProcessorController(IEventAggregator eventAggregator, IProjectService projectService, ICanalService canalService,
            VideoSourcePlayer videoSourcePlayer, IFrameSource frameSource,
            SettingProvider<OsdSettings> osdSettings, SettingProvider<VideoPlayerSettings> videoPlayerSettings)
        {
            _projectService = projectService;
            _canalService = canalService;
            _videoSourcePlayer = videoSourcePlayer;
            _frameSource = frameSource;
            _videoPlayerSettings = videoPlayerSettings;
            OnOsdSettingsChanged(osdSettings.Settings);

            _frameSource.NewFrame += OnNewFrame;
            eventAggregator.GetEvent<VideoSourceStartEvent>().Subscribe(e => StartCamera());
            eventAggregator.GetEvent<VideoSourceStopEvent>().Subscribe(e => StopCamera());
            eventAggregator.GetEvent<VideoSourceCloseEvent>().Subscribe(e =>
            {
                StopRecording();
                StopCamera();
            });
            eventAggregator.GetEvent<VideoSourceRecStartEvent>().Subscribe(OnRecStart);
            eventAggregator.GetEvent<VideoSourceRecPauseEvent>().Subscribe(e =>
            {
                if (_recorder != null)
                    _recorder.Paused = true;
            });
            eventAggregator.GetEvent<VideoSourceRecStopEvent>().Subscribe(e => StopRecording());
            eventAggregator.GetEvent<OsdSettingsChangedEvent>().Subscribe(OnOsdSettingsChanged);
            eventAggregator.GetEvent<PositionChangedEvent>().Subscribe(p => _osd.Position = p);
            eventAggregator.GetEvent<SlopeChangedEvent>().Subscribe(s => _osd.Slope = s);
        }

        /// <summary>
        /// True from the start of a recording to its stop, paused or not.
        /// </summary>
        public bool IsRecording => _recorder != null;

        /// <summary>
        /// Recorded time of the current file (pauses not counted); zero when not recording.
        /// </summary>
        public TimeSpan CanalVideoDuration => _recorder?.Duration ?? TimeSpan.Zero;

        public bool ShowOsdInfo
        {
            get => _osd.ShowItems;
            set => _osd.ShowItems = value;
        }

        /// <summary>
        /// The saved observation's text; shown on the video for a few seconds after it is set.
        /// </summary>
        public string ObservationInfo
        {
            get => _osd.ObservationInfo;
            set => _osd.ObservationInfo = value;
        }

        public string ObservationInfo2
        {
            get => _osd.ObservationInfo2;
            set => _osd.ObservationInfo2 = value;
        }

        private void StartCamera()
        {
            if (_cameraStarted)
                return;
            var settings = _videoPlayerSettings.Settings;
            // Resulotion is stored as "width|height".
            var size = settings.Resulotion?.Split('|');
            _frameSource.Start(settings.VideoDevice, size?.Length == 2
                ? new System.Drawing.Size(int.Parse(size[0]), int.Parse(size[1]))
                : new System.Drawing.Size(640, 480));
            _cameraStarted = true;
        }

        private void StopCamera()
        {
            if (!_cameraStarted)
                return;
            _frameSource.Stop();
            _cameraStarted = false;
        }

        /// <summary>
        /// Starts a new file in the canal's folder, or resumes a paused one. Without an active project
        /// or a canal nothing is recorded.
        /// </summary>
        private void OnRecStart(Canal canal)
        {
            if (_recorder != null)
            {
                _recorder.Paused = false;
                return;
            }
            var project = _projectService.ActiveProject;
            if (project == null || canal == null)
                return;
            var file = Path.Combine(Utils.GetCanalFolder(project, canal).FullName, DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".mp4");
            _recordCanal = canal;
            project.ActiveVideoFile = file;
            _recorder = new VideoRecorder(file, _frameSource.FrameRate, _videoPlayerSettings.Settings.Bitrate);
        }

        /// <summary>
        /// Ends the file and stores it, with its recorded length in ms, as the recorded canal's video.
        /// </summary>
        private void StopRecording()
        {
            VideoRecorder recorder;
            lock (_sync)
            {
                recorder = _recorder;
                _recorder = null;
            }
            if (recorder == null)
                return;
            try
            {
                recorder.Close();
            }
            catch (Exception e)
            {
                e.HandleException();
            }
            var project = _projectService.ActiveProject;
            if (project != null)
                project.ActiveVideoFile = null;
            var canal = project?.Canal.FirstOrDefault(s => s.Id == _recordCanal.Id) ?? _recordCanal;
            canal.VideoFilePath = recorder.FilePath;
            canal.VideoDuration = (long)recorder.Duration.TotalMilliseconds;
            _canalService.Update(canal);
        }

        private void OnOsdSettingsChanged(OsdSettings settings)
        {
            _osd.Items = settings.OsdItems;
            _osd.FontFamily = new System.Drawing.FontFamily(settings.FontFamily);
            _osd.FontSize = settings.FontSize;
            // Opaque, as the OSD settings preview draws them.
            _osd.FillColor = System.Drawing.Color.FromArgb(settings.FillColor.R, settings.FillColor.G, settings.FillColor.B);
            _osd.StrokeColor = System.Drawing.Color.FromArgb(settings.StrokeColor.R, settings.StrokeColor.G, settings.StrokeColor.B);
        }

        /// <summary>
        /// On the camera's thread. An error is logged and the camera goes on with the next frame.
        /// </summary>
        private void OnNewFrame(System.Drawing.Bitmap frame)
        {
            try
            {
                _osd.Draw(frame, _projectService.ActiveProject, _projectService.GetActiveCanal());
                lock (_sync)
                    _recorder?.Write(frame);
                _videoSourcePlayer.ShowFrame(frame);
            }
            catch (Exception e)
            {
                e.HandleException();
            }
        }
    }
}
