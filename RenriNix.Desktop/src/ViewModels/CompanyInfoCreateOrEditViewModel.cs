/*
 * Backs a dialog, opened through a Prism interaction request, for editing the active project's
 * company details. The edited CompanyInfo is the project's own object, created on demand, so edits
 * land directly on the project. Save validates it and persists the whole project through the
 * project service. Cancel and a successful Save both reload CompanyInfo from storage and clear its
 * validation errors before closing the dialog via FinishInteraction.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.Services.Interface;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class CompanyInfoCreateOrEditViewModel : BindableBase, IInteractionRequestAware
    {
        private readonly IProjectService _projectService;
        private readonly IApplicationService _applicationService;
        private readonly IEventAggregator _eventAggregator;
        private CompanyInfo _companyInfo;
        private INotification _notification;

        /// <summary>
        /// With an active project, a read creates an empty CompanyInfo on the project if it is
        /// missing and returns that object. Without a project it falls back to the private field,
        /// which stays null until the setter runs.
        /// </summary>
        public CompanyInfo CompanyInfo
        {
            get
            {
                var activeProject = _projectService.ActiveProject;

                if (activeProject != null)
                {
                    if (activeProject.CompanyInfo == null)
                    {
                        activeProject.CompanyInfo = new CompanyInfo();
                    }

                    return activeProject.CompanyInfo;
                }
                else
                {
                    return _companyInfo;
                }
            }
            // A non-null value is also attached to the active project, so later reads return it.
            set
            {
                SetProperty(ref _companyInfo, value);

                if (value != null && _projectService.ActiveProject != null)
                {
                    _projectService.ActiveProject.CompanyInfo = value;
                }
            }
        }

        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        [ImportingConstructor]
        public CompanyInfoCreateOrEditViewModel(IApplicationService applicationService, IProjectService projectService, IEventAggregator eventAggregator)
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
            CompanyInfo?.ValidateProperties();

            if (CompanyInfo != null && !CompanyInfo.HasErrors && _projectService.ActiveProject != null)
            {
                _projectService.ActiveProject.CompanyInfo = CompanyInfo;

                // Persists the whole active project, not only its company info.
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

        /// <summary>
        /// Supplied by the interaction host; the null checks allow both handlers to run when no
        /// dialog host has set it.
        /// </summary>
        public Action FinishInteraction
        {
            get;
            set;
        }

        /// <summary>
        /// Assigned each time the dialog opens; raising CompanyInfo here makes the form rebind to
        /// the current project's data.
        /// </summary>
        public INotification Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                SetProperty(ref _notification, value);
                OnPropertyChanged("CompanyInfo");
            }
        }

        /// <summary>
        /// Discards unsaved edits by reloading CompanyInfo from storage, then clears each recorded
        /// error by its key. The loop walks a copied array, so clearing does not change what is
        /// being looped over.
        /// </summary>
        private void ResetForm()
        {
            if (_projectService.ActiveProject != null && _projectService.ActiveProject.CompanyInfo != null)
            {
                _projectService.Reload(_projectService.ActiveProject.CompanyInfo);
                var list = _projectService.ActiveProject.CompanyInfo.GetAllErrors().ToArray();

                for (int i = list.Length - 1; i >= 0; i--)
                {
                    _projectService.ActiveProject.CompanyInfo.ClearErrors(list[i].Key);
                }
            }
            OnPropertyChanged("CompanyInfo");
        }
    }
}
