/*
 * Popup view model for creating a project or editing an existing one. The host sets Notification,
 * which resets the form to a blank project dated today in the default folder. If the notification
 * carries a project, that project is edited instead. Save validates the project, turns its errors
 * into readable lines in Errors, then updates it or creates it depending on its Id and closes the
 * popup through FinishInteraction. The district list is a filtered view over all districts, keyed
 * on the current project's CityId. It is refreshed when the city or the project changes. Remove
 * deletes the service's active project after confirmation.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class ProjectCreateOrEditViewModel : BindableBase, IInteractionRequestAware
    {
        private readonly IProjectService _projectService;
        private readonly IApplicationService _applicationService;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Holds lines of the form "Property: message" built by FlattenErrors for the view to list.
        /// </summary>
        private List<string> _errors;
        private Project _project;
        private INotification _notification;

        /// <summary>
        /// Set in the constructor before ResetForm runs, because ResetForm reads
        /// DefaultProjectFolder from it.
        /// </summary>
        private CommonSettings CommonSettings { get; set; }

        public List<City> CityList { get; set; }
        public List<District> DistrictList { get; set; }
        /// <summary>
        /// Created in LoadCombos over the full district list; its filter and sort decide which
        /// districts the combo shows.
        /// </summary>
        public ListCollectionView DistrictDataSource { get; private set; }
        public List<string> Errors
        {
            get { return _errors; }
            set { SetProperty(ref _errors, value); }
        }

        public Project Project
        {
            get { return _project; }
            set { SetProperty(ref _project, value); }
        }

        /// <summary>
        /// True only for a new project (Id 0), so the base folder can be chosen only when a project
        /// is created.
        /// </summary>
        public bool ProjectPathSelectEnabled
        {
            get { return Project.Id == 0; }
        }

        /// <summary>
        /// Hidden, unlike Collapsed, keeps the button's layout space when a new project is shown.
        /// </summary>
        public Visibility RemoveButtonVisibility
        {
            get
            {
                return Project.Id > 0 ? Visibility.Visible : Visibility.Hidden;
            }

        }

        public INotification Notification
        {
            get
            {
                return _notification;
            }

            set
            {
                // The form is reset before anything else, so a null notification, or one of
                // another type, leaves a blank new project instead of the previous one.
                ResetForm();
                _notification = value;
                if (_notification != null)
                {
                    if (_notification is ProjectInfoEditNotification)
                    {
                        var model = _notification as ProjectInfoEditNotification;
                        // The notification's own Project object is bound, so field edits change
                        // that object directly.
                        Project = model.Project;
                        // The district filter reads _project.CityId, so it has to be re-run once
                        // the project is replaced.
                        DistrictDataSource.Refresh();
                        // An empty property name tells bindings that every property changed, so
                        // computed ones such as ProjectPathSelectEnabled, RemoveButtonVisibility
                        // and ProjectImageDataSource are read again.
                        OnPropertyChanged("");
                    }
                }
            }
        }

        public InteractionRequest<IConfirmation> ProjectRemoveConfirmationRequest { get; private set; }
        #region Image

        public System.Windows.Media.Imaging.BitmapImage ProjectImageDataSource
        {
            get
            {
                // With no image path, or a path to a file that no longer exists, a built-in
                // placeholder image from the application's resources is shown.
                if (string.IsNullOrEmpty(Project.ImgPath))
                {
                    var noImageImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenriNix.Desktop;component/Resources/Images/no_image.png"));
                    noImageImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    return noImageImg;
                }

                var imageFile = new System.IO.FileInfo(Project.ImgPath);
                if (!imageFile.Exists)
                {
                    var noImageImg = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/RenriNix.Desktop;component/Resources/Images/no_image.png"));
                    noImageImg.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                    return noImageImg;
                }
                
                // BitmapFromUri loads with OnLoad, which reads the file fully and releases it, so
                // the chosen image file is not kept locked while it is shown.
                return Infrastructure.Utils.BitmapFromUri(new Uri(Project.ImgPath));
               
            }

        }
        #endregion


        #region Commands
        public ICommand CancelCommand { get; set; }
        public ICommand SaveCommand { get; set; }
        public ICommand CitySelectionChanged { get; set; }
        public ICommand SelectProjectImage { get; set; }
        public ICommand RemoveCommand { get; set; }
        public ICommand SelectProjectBasePath { get; set; }
        #endregion

        #region Ctor
        [ImportingConstructor]
        public ProjectCreateOrEditViewModel(IApplicationService applicationService,
                                              IProjectService projectService,
                                              IEventAggregator eventAggregator,
                                              SettingProvider<CommonSettings> commonSettings)
        {
            CommonSettings = commonSettings.Settings;
            this._applicationService = applicationService;
            this._projectService = projectService;
            this._eventAggregator = eventAggregator;

            // ResetForm must come before LoadCombos: setting the district filter evaluates it
            // right away, and the filter reads _project.CityId.
            ResetForm();
            LoadCombos();

            CancelCommand = new DelegateCommand(OnCancel);
            SaveCommand = new DelegateCommand(OnSave);
            CitySelectionChanged = new DelegateCommand(OnCitySelectionChanged);
            SelectProjectImage = new DelegateCommand(OnSelectProjectImage);
            RemoveCommand = new DelegateCommand(OnRemoveProject);
            SelectProjectBasePath = new DelegateCommand(OnSelectProjectBasePath);
            ProjectRemoveConfirmationRequest = new Prism.Interactivity.InteractionRequest.InteractionRequest<Prism.Interactivity.InteractionRequest.IConfirmation>();
        }

        #endregion
        
        private void OnRemoveProject()
        {
            ProjectRemoveConfirmationRequest.Raise(new CustomConfirmation { Content = "Proje bilgileri ve dosyaları silinecektir. Onaylıyor musunuz?", Title = "Onay", CancelButtonText = "İptal", AttentionButtonText = "Sil" },
                                                   c =>
                                                   {
                                                       if (c.Confirmed)
                                                       {
                                                           // The project deleted is the service's
                                                           // ActiveProject; FinishInteraction then closes the
                                                           // popup.
                                                           _projectService.DeleteProject(_projectService.ActiveProject);
                                                           FinishInteraction();
                                                       }
                                                   });

        }

        private void LoadCombos()
        {
            CityList = _applicationService.GetCityList();
            DistrictList = _applicationService.GetDistrictList();
            DistrictDataSource = new ListCollectionView(DistrictList);
            // For example, with a project CityId of 6, only districts whose CityId is 6 pass the
            // filter.
            DistrictDataSource.Filter = (district => (district as District).CityId == _project.CityId);
            // Districts are ordered by their Name property, A to Z.
            DistrictDataSource.SortDescriptions.Add(new System.ComponentModel.SortDescription("Name", System.ComponentModel.ListSortDirection.Ascending));
        }

        private void OnSave()
        {
            Project.ValidateProperties();
            // Errors is rebuilt on every save attempt. When validation fails the popup stays open
            // with the messages shown.
            Errors = FlattenErrors();
            if (!Project.HasErrors)
            {
                if (Project.Id > 0)
                {
                    _projectService.UpdateProject(Project);
                }
                else
                {
                    _projectService.CreateProject(Project);
                }
                // The form is reset before closing, so the next time the popup opens it starts
                // blank.
                ResetForm();
                FinishInteraction();

            }




        }
        public void OnCancel()
        {
            ResetForm();
            // FinishInteraction is set by the popup host, so it can be null if OnCancel is called
            // without one.
            if (FinishInteraction != null)
            {
                FinishInteraction();
            }
        }

        private void OnCitySelectionChanged()
        {
            // Re-runs the district filter against the newly chosen CityId.
            DistrictDataSource.Refresh();
        }
        private void OnSelectProjectImage()
        {
            var openFileDialog = new System.Windows.Forms.OpenFileDialog();
            openFileDialog.Filter = "Resim Dosyaları|*.jpg";
            openFileDialog.Multiselect = false;
            openFileDialog.ShowDialog();
            // A cancelled dialog leaves FileName empty, so the current image is kept; only .jpg
            // files are offered.
            if (!String.IsNullOrEmpty(openFileDialog.FileName))
            {
                Project.ImgPath = openFileDialog.FileName;
                // ImgPath is changed on the Project object itself, so both the project and the
                // derived image are announced by name.
                OnPropertyChanged("Project");
                OnPropertyChanged("ProjectImageDataSource");
            }
        }

        private void OnSelectProjectBasePath()
        {
            var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the current path; if it is cancelled, SelectedPath keeps that
            // value and Path is set to itself.
            folderBrowserDialog.SelectedPath = Project.Path;
            folderBrowserDialog.ShowDialog();
            if (!String.IsNullOrEmpty(folderBrowserDialog.SelectedPath))
            {
                Project.Path = folderBrowserDialog.SelectedPath;
                OnPropertyChanged("Project");
            }
        }

        private void ResetForm()
        {
            // Date is today at midnight, and Path is the default folder with a trailing backslash,
            // e.g. "D:\Projects" becomes "D:\Projects\".
            Project = new Project { Date = DateTime.Now.Date, Path = $"{CommonSettings.DefaultProjectFolder}\\" };
            OnPropertyChanged("");
        }

        public Action FinishInteraction { get; set; }

        /// <summary>
        /// Turns the per-property error dictionary into flat lines, e.g. Name with the errors
        /// "required" and "too long" gives "Name: required" and "Name: too long".
        /// </summary>
        private List<string> FlattenErrors()
        {
            var errors = new List<string>();

            var allErrors = Project.GetAllErrors();

            foreach (var propertyName in allErrors.Keys)
            {
                foreach (var propertyError in allErrors[propertyName])
                {
                    errors.Add(propertyName + ": " + propertyError);
                }
            }
            return errors;
        }

    }
}
