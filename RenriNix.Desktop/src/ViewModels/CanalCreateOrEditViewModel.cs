/*
 * Backs the form that creates or edits a single Canal record and keeps it in step with the rest of
 * the app through Prism events. Choosing a canal elsewhere arrives as ActiveCanalChangedEvent and
 * replaces the bound Canal, and deleting the shown canal clears the form. Saving validates the
 * Canal, shows its errors as flat strings, then either updates or creates it through ICanalService
 * and publishes the matching event. Saving and cancelling both end in OnCancel, which resets the
 * form and switches the tab index to 0. Previous and next only publish a direction, and the
 * drop-down lists are filtered from predefined values read once at construction.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Controller;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CanalCreateOrEditViewModel : BindableBase
    {
        private readonly IProjectService _projectService;
        private readonly IApplicationService _applicationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ICanalService _canalService;
        private readonly IPreDefinedValueService _preDefinedValueService;
        private readonly VideoProcessorController _videoProcessorController;

        private Canal _canal;
        private List<string> _errors;
        private List<PreDefinedValue> _preDefinedValues;

        public string HeaderInfo => "Kanal Detay";
        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand PrevCanalCommand { get; set; }
        public ICommand CopyCanalCommand { get; set; }
        public ICommand ResetCommand { get; set; }
        public ICommand NextCanalCommand { get; set; }

        public Canal Canal
        {
            // Reading Canal writes to the model: a canal whose Date was never set gets the current
            // date and time on first read. A reset form gets only today's date, with the time at
            // midnight.
            get { if (_canal.Date == DateTime.MinValue) _canal.Date = DateTime.Now; return _canal; }
            set { SetProperty(ref _canal, value); }
        }

        public List<string> Errors
        {
            get { return _errors; }
            set { SetProperty(ref _errors, value); }
        }

        /// <summary>
        /// Read live from the video controller on every get. Bindings see a new value only when
        /// this view model raises a property change, such as OnPropertyChanged("").
        /// </summary>
        public bool IsRecord => _videoProcessorController.IsRecording;

        private SubscriptionToken ActiveCanalChangedSubscription { get; set; }

        /// <summary>
        /// Ön tanımlı Drum tiplerini
        /// </summary>
        public List<PreDefinedValue> DuctTypes => _preDefinedValues.Where(s => s.ValueType == "DuctType").ToList();

        /// <summary>
        /// Ön tanımlı Drum çaplarını
        /// </summary>
        public List<PreDefinedValue> DuctDiameters => _preDefinedValues.Where(s => s.ValueType == "DuctDiameter").ToList();

        /// <summary>
        /// Each list here is rebuilt on every read by an exact, case-sensitive match on ValueType
        /// against the values loaded in the constructor. A type with no matching entries gives an
        /// empty list.
        /// </summary>
        public List<PreDefinedValue> ImagingReasons => _preDefinedValues.Where(s => s.ValueType == "ImagingReason").ToList();


        public List<PreDefinedValue> Weathers => _preDefinedValues.Where(s => s.ValueType == "Weather").ToList();


        public List<PreDefinedValue> ControlTypes => _preDefinedValues.Where(s => s.ValueType == "ControlType").ToList();


        public List<PreDefinedValue> FlowDirections => _preDefinedValues.Where(s => s.ValueType == "FlowDirection").ToList();


        public List<PreDefinedValue> DuctProtections => _preDefinedValues.Where(s => s.ValueType == "DuctProtection").ToList();


        [ImportingConstructor]
        public CanalCreateOrEditViewModel(IEventAggregator eventAggregator,
                                          IApplicationService applicationService,
                                          IProjectService projectService,
                                          ICanalService canalService,
                                          IPreDefinedValueService preDefinedValueService, VideoProcessorController videoProcessorController)
        {
            // Runs before the services are assigned because it only touches Canal. It ensures
            // _canal is non-null before anything reads the Canal getter, which dereferences it.
            ResetForm();

            _eventAggregator = eventAggregator;
            _applicationService = applicationService;
            _projectService = projectService;
            _canalService = canalService;
            _preDefinedValueService = preDefinedValueService;
            _videoProcessorController = videoProcessorController;
            // Predefined values are fetched once here, and all the lookup lists filter this same
            // snapshot.
            _preDefinedValues = preDefinedValueService.GetAll();

            CancelCommand = new DelegateCommand(OnCancel);
            SaveCommand = new DelegateCommand(OnSave);
            PrevCanalCommand = new DelegateCommand(OnPrevCanal);
            CopyCanalCommand = new DelegateCommand(OnCopyCanal);
            NextCanalCommand = new DelegateCommand(OnNextCanal);

            ActiveCanalChangedSubscription = _eventAggregator.GetEvent<ActiveCanalChangedEvent>()
                                                              .Subscribe(OnActiveCanalChanged);
            _eventAggregator.GetEvent<CanalDeletedEvent>()
                .Subscribe(c =>
                {
                    // The form is cleared only when the deleted canal is the one on display.
                    // Deleting any other canal leaves unsaved edits in the form untouched.
                    if (Canal.Id == c.Id)
                    {
                        ResetForm();
                    }
                });
        }


        private void OnPrevCanal()
        {
            // Only the direction is published. Moving the selection is left to whichever
            // subscriber handles MoveCanalSelectionEvent.
            _eventAggregator.GetEvent<MoveCanalSelectionEvent>().Publish(CanalSelectDirection.Prev);
        }

        private void OnCopyCanal()
        {
            // Copying needs a persisted canal (Id > 0). The copy is linked to the active project's
            // current video file, announced as created, and then made the active canal.
            if (Canal != null && Canal.Id > 0)
            {
                var newCanal = _canalService.CopyCanal(Canal, _projectService.ActiveProject.ActiveVideoFile);
                _eventAggregator.GetEvent<CanalCreatedEvent>().Publish(newCanal);
                _projectService.SetActiveCanal(newCanal);
            }
        }

        private void OnNextCanal()
        {
            _eventAggregator.GetEvent<MoveCanalSelectionEvent>().Publish(CanalSelectDirection.Next);
        }

        private void OnActiveCanalChanged(Canal canal)
        {
            if (canal == null)
            {
                // A null selection yields a blank canal dated today at midnight with Meter 0.
                Canal = new Canal() { Date = DateTime.Now.Date, Meter = 0 };
            }
            else
            {
                Canal = canal;
            }

            // An empty property name tells WPF bindings that every property changed, so the Canal
            // fields, the lookup lists and IsRecord are all re-read.
            OnPropertyChanged("");
        }

        private void OnSave()
        {
            var activeProject = _projectService.ActiveProject;
            // Validation runs before the project check, so errors still appear even when no saved
            // project is active.
            Canal.ValidateProperties();
            Errors = FlattenErrors();
            // Nothing is stored unless the canal has no errors and the active project exists with
            // an Id above zero.
            if (!Canal.HasErrors && activeProject != null && activeProject.Id > 0)
            {
                // Parent project ID,
                // Her canal sadece tek bir videeyu akisi ile iliskilidir,
                // Canal kaydedilirken videonun path'i bulunup set edilmektedir
                Canal.ProjectId = activeProject.Id;
                // An Id above zero marks a stored record, while 0 means the canal has not been
                // created yet.
                if (Canal.Id > 0) // Edit
                {
                    _canalService.Update(Canal);
                    // Republishing also reaches this view model's own subscription, which sets
                    // Canal to the same instance just before OnCancel replaces it.
                    _eventAggregator.GetEvent<ActiveCanalChangedEvent>().Publish(Canal);
                }
                else // New
                {
                    // Only new canals take the active video file's path, so an edited canal keeps
                    // the path it was created with.
                    Canal.VideoFilePath = activeProject.ActiveVideoFile;
                    _canalService.Create(Canal);
                    _eventAggregator.GetEvent<CanalCreatedEvent>().Publish(Canal);
                }

                // Geri dön, show tabular data
                OnCancel();
            }
        }

        public void OnCancel()
        {
            if (Canal.Id > 0)
            {
                // A stored canal is passed to Reload before the form drops it, because the form
                // edits the same instance that other subscribers received through events. After a
                // successful save this also runs on the canal that was just updated.
                _canalService.Reload(Canal);
            }
            ResetForm();
            OnPropertyChanged("");
            // Publishing 0 moves the UI back to the first tab.
            _eventAggregator.GetEvent<ChangeTabIndexEvent>().Publish(0);
        }

        private void ResetForm()
        {
            // Date is set to midnight here, so the Canal getter's fill-in with the current time
            // does not apply to a reset form.
            Canal = new Canal() { Date = DateTime.Now.Date, Meter = 0 };
            OnPropertyChanged("");
        }

        /// <summary>
        /// Turns the per-property error dictionary into "Property: message" lines. For example,
        /// Meter with ["Required", "Too large"] gives "Meter: Required" and "Meter: Too large". An
        /// empty dictionary gives an empty list, which clears the errors from the previous save.
        /// </summary>
        private List<string> FlattenErrors()
        {
            var flatErrors = new List<string>();

            var allPropertyErrors = Canal.GetAllErrors();
            foreach (var propertyErrors in allPropertyErrors.Keys)
            {
                foreach (var error in allPropertyErrors[propertyErrors])
                {
                    flatErrors.Add(propertyErrors + ": " + error);
                }
            }

            return flatErrors;
        }
    }
}
