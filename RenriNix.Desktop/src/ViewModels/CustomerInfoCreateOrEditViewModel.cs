/*
 * Edits the customer details of the active project in a dialog. The CustomerInfo getter hands out
 * the project's own instance, creating one when it is missing, so bound edits change the project
 * directly. Save validates and persists the whole project. Both save and cancel end in ResetForm,
 * which calls Reload on the project's customer info, clears its validation errors and refreshes
 * the binding before FinishInteraction closes the dialog.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Validation;
using RenriNix.Desktop.Services.Interface;
using System;
using System.Linq;
using System.ComponentModel.Composition;
using Prism.Mvvm;
using System.Windows.Input;
using System.Windows;
using RenriNix.Desktop.Services;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CustomerInfoCreateOrEditViewModel : BindableBase, IInteractionRequestAware
    {
        private readonly IProjectService _projectService;
        private readonly IApplicationService _applicationService;
        private readonly IEventAggregator _eventAggregator;
        private CustomerInfo _customerInfo;

        private INotification _notification;

        /// <summary>
        /// Each read re-queries the active project and may attach a new CustomerInfo to it as a
        /// side effect. The local field is returned only when no project is active.
        /// </summary>
        public CustomerInfo CustomerInfo
        {
            get
            {
                Project project = _projectService.ActiveProject;
                if (project != null)
                {
                    if (project.CustomerInfo == null)
                    {
                        project.CustomerInfo = new CustomerInfo();
                    }
                    return project.CustomerInfo;
                }
                else
                {
                    return _customerInfo;
                }
               
            }
            // The value is kept locally and also assigned to the active project, if there is one;
            // while a project exists, the getter ignores the local field.
            set
            {
                SetProperty(ref _customerInfo, value);
                if (value != null)
                {
                    if (_projectService.ActiveProject != null)
                    {
                        _projectService.ActiveProject.CustomerInfo = value;
                    }
                }
            }
        }
        public ICommand CancelCommand
        {
            get;
            set;
        }
        public ICommand SaveCommand
        {
            get;
            set;
        }

        [ImportingConstructor]
        public CustomerInfoCreateOrEditViewModel(IApplicationService applicationService, IProjectService projectService, IEventAggregator eventAggregator)
        {
            _applicationService = applicationService;
            _projectService = projectService;
            _eventAggregator = eventAggregator;

            CancelCommand = new DelegateCommand(OnCancel);
            SaveCommand = new DelegateCommand(OnSave);
        }
        private void OnSave()
        {
            // Validation runs first so HasErrors reflects the current input; without an active
            // project there is nothing to save into, so the dialog stays open.
            CustomerInfo?.ValidateProperties();
            if (CustomerInfo != null && !CustomerInfo.HasErrors && _projectService.ActiveProject != null)
            {
                // CustomerInfo already returns the project's instance, so this assigns the same
                // object back before UpdateProject persists the project.
                _projectService.ActiveProject.CustomerInfo = CustomerInfo;
                _projectService.UpdateProject(_projectService.ActiveProject);
                ResetForm();
                if (FinishInteraction != null)
                {
                    FinishInteraction();
                }
            }
        }
        public void OnCancel()
        {
            ResetForm();
            if (FinishInteraction != null)
            {
                FinishInteraction();
            }
        }
        
        public Action FinishInteraction { get; set; }
        public INotification Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                SetProperty(ref _notification, value);
                // Bindings re-read CustomerInfo each time the dialog receives a notification, so
                // it always shows the active project's current instance.
                OnPropertyChanged("CustomerInfo");
            }
        }
      
        /// <summary>
        /// This runs after a successful save as well as on cancel, so the project's customer info
        /// is reloaded in both cases.
        /// </summary>
        private void ResetForm()
        {
            if(_projectService.ActiveProject != null && _projectService.ActiveProject.CustomerInfo != null)
            {
                _projectService.Reload(_projectService.ActiveProject.CustomerInfo);
                // ToArray takes a snapshot of the errors first, so clearing them does not change
                // the sequence being iterated.
                foreach (var item in _projectService.ActiveProject.CustomerInfo.GetAllErrors().ToArray().Reverse())
                {
                    _projectService.ActiveProject.CustomerInfo.ClearErrors(item.Key);
                }
            }
            OnPropertyChanged("CustomerInfo");
        }
    }
}
