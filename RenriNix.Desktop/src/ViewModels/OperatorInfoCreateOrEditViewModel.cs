/*
 * Dialog model for creating or editing the operator details of the active project. OperatorInfo
 * reads through to the active project and creates an empty record there when none exists; it falls
 * back to a private field only when no project is open. Save validates the record, stores it in
 * the project and asks the project service to update it. A successful Save and Cancel both reset
 * the form by reloading the record and clearing its validation errors, then close via
 * FinishInteraction.
 */
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using RenriNix.Desktop.ModelRepository.Validation;
using RenriNix.Desktop.Services;
using CustomModel = RenriNix.Desktop.ModelRepository.Model;
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Properties;
using RenriNix.Desktop.Services.Interface;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class OperatorInfoCreateOrEditViewModel : BindableBase, IInteractionRequestAware
    {
        private readonly IProjectService _projectService;
        private readonly IApplicationService _applicationService;
        private readonly IEventAggregator _eventAggregator;
        private CustomModel.OperatorInfo _operatorInfo;

        public CustomModel.OperatorInfo OperatorInfo
        {
            get
            {
                // With a project open, the getter returns the project's record, so the value kept
                // in _operatorInfo by the setter is seen only while no project is active.
                var proj = _projectService.ActiveProject;
                if (proj != null)
                {
                    // Reading the property while a project has no record creates one on the
                    // project as a side effect.
                    if(proj.OperatorInfo == null)
                    {
                        proj.OperatorInfo = new CustomModel.OperatorInfo();
                    }
                    return proj.OperatorInfo;

                }
                return _operatorInfo;

            }
            set
            {
                SetProperty(ref _operatorInfo, value);
                if(value != null && _projectService.ActiveProject != null)
                {
                    _projectService.ActiveProject.OperatorInfo = value;
                }
            }
        }

        private INotification _notification;

        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        [ImportingConstructor]
        public OperatorInfoCreateOrEditViewModel(
            IApplicationService applicationService,
            IProjectService projectService,
            IEventAggregator eventAggregator
            )
        {
            _applicationService = applicationService;
            _projectService = projectService;
            _eventAggregator = eventAggregator;
            CancelCommand = new DelegateCommand(OnCancel);
            SaveCommand = new DelegateCommand(OnSave);

        }

        private void OnSave()
        {
            // Validation fills the record's error state and HasErrors is read right after, so a
            // record with errors keeps the dialog open with its errors visible.
            OperatorInfo?.ValidateProperties();
            if (OperatorInfo != null && !OperatorInfo.HasErrors && _projectService.ActiveProject != null)
            {
                // Without an active project there is nothing to save into, so the dialog stays
                // open.
                _projectService.ActiveProject.OperatorInfo = OperatorInfo;
                _projectService.UpdateProject(_projectService.ActiveProject);
                ResetForm();
                FinishInteraction?.Invoke();

            }

        }

        /// <summary>
        /// With no active project or no record, nothing is reloaded, but the dialog still closes.
        /// </summary>
        public void OnCancel()
        {
            ResetForm();
            FinishInteraction?.Invoke();
        }

        public Action FinishInteraction { get; set; }

        public INotification Notification{
            get
            {
                return _notification;
            }
            set
            {
                SetProperty(ref _notification, value);
                // Refreshes OperatorInfo so the view reads the active project's current record
                // whenever a notification is assigned.
                RaisePropertyChanged("OperatorInfo");
            }
        }

        private void ResetForm()
        {
            if (_projectService.ActiveProject != null && _projectService.ActiveProject.OperatorInfo != null)
            {
                _projectService.Reload(_projectService.ActiveProject.OperatorInfo);
                var errors = _projectService.ActiveProject.OperatorInfo.GetAllErrors().ToArray();
                // The errors are copied into an array before clearing, so ClearErrors can change
                // the record's error store without disturbing the loop.
                for (int i = errors.Length - 1; i >= 0; i--)
                {
                    _projectService.ActiveProject.OperatorInfo.ClearErrors(errors[i].Key);
                }
            }
            RaisePropertyChanged("OperatorInfo");
        }

    }
}
