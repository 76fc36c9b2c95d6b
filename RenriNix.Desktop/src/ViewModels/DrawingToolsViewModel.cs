/*
 * Backs the drawing window used to annotate a captured video frame for crack or deflection
 * measurements. When the view assigns the Canvas, line width and a label with the active canal's
 * diameter are set. Commands forward tool changes, undo and redo to the canvas. Save exports the
 * annotated frame into a CreateObservationNotification, raises CreateObservationRequest and closes
 * the drawing window only when that dialog reports a confirmed save.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.DrawingTools;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Prism.Mvvm;
using System.Windows.Input;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class DrawingToolsViewModel : BindableBase
    {
        private readonly VideoSourcePlayer _videoSourcePlayer;
        private readonly IProjectService _projectService;
        private DrawingCanvas _canvas;
        private BitmapImage _captureImageSource;
        public CanalDetailType ObservationType { get; set; }
        public DrawingCanvas Canvas
        {
            get => _canvas;
            set
            {
                SetProperty(ref _canvas, value);
                // Runs after every assignment, so the assigned canvas must be non-null and an
                // active canal must exist, because Initialize reads its DuctDiameter.
                Initialize();
            }
        }
        /// <summary>
        /// The frame is captured on the first read and cached. Later reads return the same image
        /// until the setter replaces it.
        /// </summary>
        public BitmapImage CaptureImageSource
        {
            get
            {
                if (_captureImageSource == null)
                {
                    _captureImageSource = _videoSourcePlayer.GetCurrentVideoFrame();
                }

                return _captureImageSource;
            }
            set => SetProperty(ref _captureImageSource, value);
        }
        public string CanalDiameter { get; set; }
        /// <summary>
        /// Gives a title only for the crack and deflection measurement types; every other type gets
        /// an empty string.
        /// </summary>
        public string DialogTitle
        {
            get
            {
                if (ObservationType == CanalDetailType.CanalCrackMeasure)
                    return "Kanal Çatlak";
                else if (ObservationType == CanalDetailType.CanalDeflectionMeasure)
                    return "Kanal Sehim";
                else
                    return string.Empty;
            }
        }
        #region Commands
        public ICommand SetToolCommand
        {
            get;
            set;
        }
        public ICommand RedoCommand
        {
            get;
            set;
        }
        public ICommand UndoCommand
        {
            get;
            set;
        }
        public ICommand SaveCommand
        {
            get;
            set;
        }
        #endregion
        public InteractionRequest<INotification> CreateObservationRequest { get; private set; }
        /// <summary>
        /// A new list of widths 1 through 10 is built on each read.
        /// </summary>
        public List<double> LineWidthDataSource
        {
            get
            {
                List<double> lineWidthDataSource = new List<double>();
                for (int i = 1; i <= 10; i++)
                {
                    lineWidthDataSource.Add(i);
                }

                return lineWidthDataSource;
            }
        }

        private void Initialize()
        {
            Canvas.LineWidth = 1;
            Canvas.CanalToolText = "Kanal Çap: " + _projectService.GetActiveCanal().DuctDiameter;
        }
        /// <summary>
        /// A fixed palette of six colors offered for drawing.
        /// </summary>
        public Color[] ThemeColors { get; } =
        {
            Colors.Red,
            Colors.Green,
            Colors.Blue,
            Colors.White,
            Colors.Black,
            Colors.Purple,
        };

        [ImportingConstructor]
        public DrawingToolsViewModel(VideoSourcePlayer videoSourcePlayer, IProjectService projectService)
        {
            _videoSourcePlayer = videoSourcePlayer;
            _projectService = projectService;
            SetToolCommand = new DelegateCommand<string>(OnSetTool);
            RedoCommand = new DelegateCommand(OnRedo);
            UndoCommand = new DelegateCommand(OnUndo);
            SaveCommand = new DelegateCommand(OnSave);

            CreateObservationRequest = new InteractionRequest<INotification>();
        }

        /// <summary>
        /// CanalPhoto carries the annotated export, which CreateObservationViewModel shows and
        /// stores as the picture for these two measurement types. CanalId is taken from the active
        /// canal.
        /// </summary>
        private void OnSave()
        {
            CreateObservationNotification observationNotification = new CreateObservationNotification
            {
                Title = DialogTitle,
                NotificationType = ObservationType,
                CanalId = _projectService.GetActiveCanal().Id
            };

            observationNotification.CanalPhoto = Canvas.ExportImage(CaptureImageSource);
            
            // The callback runs when the observation dialog finishes. On a cancel the drawing
            // window stays open, so the drawing can still be edited and saved again.
            CreateObservationRequest.Raise(observationNotification, notification =>
            {
                if ((notification as Confirmation).Confirmed)
                {
                    Window.GetWindow(Canvas).Close();
                }
            });
        }

        private void OnUndo()
        {
            Canvas.Undo();
        }

        private void OnRedo()
        {
            Canvas.Redo();
        }

        /// <summary>
        /// Choosing "Canal" while a canal drawing already exists switches to the pointer instead.
        /// Passing through None first means the final assignment is always a change from None,
        /// whatever the previous tool was. Any other string must exactly match a ToolType name, or
        /// Enum.Parse throws.
        /// </summary>
        private void OnSetTool(string tool)
        {
            bool canalExists = Canvas.CanalExist();
            if (tool == "Canal" & canalExists)
            {
                Canvas.Tool = ToolType.None;
                Canvas.Tool = ToolType.Pointer;
            }
            else
                Canvas.Tool = (ToolType)Enum.Parse(typeof(ToolType), tool);
        }
    }
}
