/*
 * Shows the project list with a search filter. LoadProjects gets every project from the service,
 * puts a placeholder "new project" entry with Id 0 at the front, and applies the current search
 * again. Picking the placeholder opens the create popup, and picking any other entry loads that
 * project by Id. Delete is by Id and needs confirmation. The list reloads whenever
 * ActiveProjectChangedEvent is published.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel.Composition;
using Prism.Regions;
using RenriNix.Desktop.ModelRepository.Model;
using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Infrastructure.InteractionRequests.InteractionRequest;
using RenriNix.Desktop.Infrastructure.Notifications;
using RenriNix.Desktop.ModelRepository.Events;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class ProjectListViewModel : BindableBase
    {

        private readonly IProjectService _projectService;
        private readonly IEventAggregator _eventAggregator;


        #region Commands

        public ICommand RaiseProjectCreateOrEditCommand { private set; get; }
        public ICommand DeleteProjectCommand { private set; get; }
        #endregion

        #region Requests
        public InteractionRequest<INotification> CustomPopupViewRequest { get; private set; }
        public InteractionRequest<IConfirmation> ProjectRemoveConfirmationRequest { get; private set; }
        #endregion


        #region Properties
        /// <summary>
        /// The full list, including the placeholder; Projects holds the subset that matches the
        /// search.
        /// </summary>
        private List<Project> ProjectData { get; set; }

        private string _searchKey;
        public string SearchKey
        {
            get { return _searchKey; }
            set
            {
                SetProperty(ref _searchKey, value);
                // Matching is a case-insensitive substring test, and the placeholder (Id 0) always
                // passes; e.g. "street" keeps "Main Street" and the new-project entry.
                if (!string.IsNullOrEmpty(value))
                    Projects = ProjectData.Where(s => s.Name.ToLower()
               .Contains(_searchKey.ToLower()) || s.Id == 0).ToList();
                else
                {
                    // A null or empty key shows the whole list, as the same list instance.
                    Projects = ProjectData;
                }
                // Projects raises no change event of its own, so the change is announced here.
                OnPropertyChanged("Projects");
            }
        }

        public List<Project> Projects { get; set; }

        #endregion



        #region Ctor
        [ImportingConstructor]
        public ProjectListViewModel(IEventAggregator eventAggregator,
                                            IProjectService projectService)
        {
            _eventAggregator = eventAggregator;
            _projectService = projectService;
            CustomPopupViewRequest = new InteractionRequest<INotification>();
            ProjectRemoveConfirmationRequest = new InteractionRequest<IConfirmation>();
            // The command's parameter is the ListView itself, so the handler can read its
            // selection and clear it.
            RaiseProjectCreateOrEditCommand = new DelegateCommand<System.Windows.Controls.ListView>(RaiseCustomPopupView);
            DeleteProjectCommand = new DelegateCommand<int?>(OnRemoveProject);
            _eventAggregator.GetEvent<ActiveProjectChangedEvent>().Subscribe(OnProjectChanged);
            // SearchKey is still null at this point, so the first load shows every project.
            LoadProjects();
        }
        #endregion


        #region Function

        private void OnProjectChanged(Project project)
        {
            LoadProjects();
        }

        public void LoadProjects()
        {
            var projectList = _projectService.GetAll();
            // The placeholder goes at index 0, and RaiseCustomPopupView relies on that index to
            // tell it apart from real projects.
            projectList.Insert(0, new Project { Id = 0, Name = "Yeni Proje", ImgPath = "/Resources/Images/new_icon.png" });
            ProjectData = projectList;
            // The current search key is applied again, so the list matches the search box.
            SearchKey = _searchKey;
        }

        private void RaiseCustomPopupView(System.Windows.Controls.ListView lvProjects)
        {
            if (lvProjects.SelectedValue != null)
            {
                // Index 0 is always the placeholder, so it opens the create popup and does not
                // load a project.
                if (lvProjects.SelectedIndex == 0)
                {
                    CustomPopupViewRequest.Raise(new CustomPopupWindowRequest()
                    {
                        Title = "Yeni Proje Oluştur"
                    });
                }
                else
                {
                    _projectService.LoadProject((lvProjects.SelectedItem as Project).Id);
                }
                // The selection is cleared after each action, so the list is left with nothing
                // selected.
                lvProjects.UnselectAll();
            }
        }

        private void OnRemoveProject(int? id)
        {


            // A null Id, or the placeholder's Id 0, is ignored.
            if (id.HasValue && id > 0)
            {

                ProjectRemoveConfirmationRequest.Raise(new CustomConfirmation { Content = "Proje bilgileri ve dosyaları silinecektir. Onaylıyor musunuz?", Title = "Onay", CancelButtonText = "İptal", AttentionButtonText = "Sil" },
                                                       c =>
                                                       {
                                                           if (c.Confirmed)
                                                           {
                                                               // The project is looked up again only after
                                                               // confirmation. If it is no longer found, nothing is
                                                               // deleted.
                                                               Project project = _projectService.GetById((int)id);
                                                               if (project != null)
                                                               {
                                                                   _projectService.DeleteProject(project);
                                                               }
                                                           }
                                                       });
            }
        }



        #endregion
    }
}
