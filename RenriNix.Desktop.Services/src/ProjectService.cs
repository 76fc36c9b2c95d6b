/*
 * Keeps the application's active project and its canals, and turns project create, update and
 * delete requests into repository calls plus work on the project folder. Changes to the active
 * project or canal are announced on the event aggregator. Recording start, pause and stop events
 * set IsRecords and SlopeMeasureStarted, and these two flags decide whether incoming sensor
 * readings are stored against the active canal, and whether their slope is kept. Those
 * subscriptions are made only after the composition container first reports changed exports, so no
 * readings are stored before that.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Transactions;
using Prism.Events;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;

namespace RenriNix.Desktop.Services
{
    /// <summary>
    /// The shared creation policy gives one instance per container, so every importer sees the same
    /// ActiveProject and recording flags.
    /// </summary>
    [Export(typeof(IProjectService)), PartCreationPolicy(CreationPolicy.Shared)]
    public class ProjectService : IProjectService
    {
        /// <summary>
        /// Not readonly because Container_ExportsChanged replaces it with the aggregator exported
        /// by the container, and later publishes go through that one.
        /// </summary>
        private IEventAggregator _eventAggregator;
        private readonly IProjectRepository _projectRepository;
        private readonly ICanalRepository _canalRepository;
        private readonly ICompanyInfoRepository _companyInfoRepository;
        private readonly ICustomerInfoRepository _customerInfoRepository;
        private readonly IOperatorInfoRepository _operatorInfoRepository;
        private readonly CompositionContainer _compositionContainer;
        /// <summary>
        /// OnCommonSettingsChanged replaces the whole object, so SlopeAutoStart and
        /// DefaultProjectFolder are always read from the latest instance received.
        /// </summary>
        private ModelRepository.Settings.CommonSettings CommonSettings { get; set; }


        private Project _activeProject;
        public Project ActiveProject
        {
            get => _activeProject;
            // Every assignment publishes ActiveProjectChangedEvent. That includes null when
            // DeleteProject removes the active project, and a reload of the same project.
            private set
            {
                _activeProject = value;
                _eventAggregator.GetEvent<ActiveProjectChangedEvent>().Publish(_activeProject);
            }
        }

        /// <summary>
        /// The recording start event sets this to true, and pause or stop set it to false;
        /// OnNewSensorData stores nothing while it is false.
        /// </summary>
        public bool IsRecords { get; set; }

        /// <summary>
        /// When SlopeAutoStart is on, this follows recording start and stop; while it is false,
        /// OnNewSensorData stores the reading with slope 0.
        /// </summary>
        public bool SlopeMeasureStarted { get; set; }

        /// <summary>
        ///     Aktif kanalı kurar.
        /// </summary>
        public void SetActiveCanal(Canal canal)
        {

            if (ActiveProject != null)
            {
                // Canals are re-read from the repository and all cleared, so at most one of the
                // fresh objects ends up marked active.
                ActiveProject.Canal = _canalRepository.GetAllByProjectId(ActiveProject.Id);
                ActiveProject.Canal.ToList().ForEach(s => s.Active = false);
                // A null canal leaves every canal inactive and publishes no event; an Id not found
                // in this project has the same result.
                if (canal is null)
                    return;
                {
                    var currentCanal = ActiveProject.Canal.FirstOrDefault(s => s.Id == canal.Id);
                    if (currentCanal != null)
                    {
                        currentCanal.Active = true;
                        _eventAggregator.GetEvent<ActiveCanalChangedEvent>().Publish(currentCanal);
                    }
                }
            }
        }

        public Canal GetActiveCanal()
        {
            if (ActiveProject != null)
            {
                // Example: with canals 3, 5 and 9, where 3 and 5 are active, this returns 5. With
                // none active, the line below returns 9, and with no canals it returns null.
                if (ActiveProject.Canal.Any(s => s.Active))
                {
                    return ActiveProject.Canal.OrderBy(s => s.Id).LastOrDefault(s => s.Active);
                }

                return ActiveProject.Canal.OrderByDescending(s => s.Id).FirstOrDefault();
            }

            return null;
        }
        [ImportingConstructor]
        public ProjectService(IEventAggregator eventAggregator, IProjectRepository projectRepository, ICanalRepository canalRepository, ICompanyInfoRepository companyInfoRepository, ICustomerInfoRepository customerInfoRepository, IOperatorInfoRepository operatorInfoRepository, SettingProvider<ModelRepository.Settings.CommonSettings> commonSettings,CompositionContainer compositionContainer)
        {
            // Taken once here. A SettingProvider refresh does not reach this copy; only
            // CommonSettingsChangedEvent replaces it.
            CommonSettings = commonSettings.Settings;
            _compositionContainer = compositionContainer;
            // The recording and sensor subscriptions are only made the first time the container's
            // exports change, not here.
            _compositionContainer.ExportsChanged += Container_ExportsChanged;
            _eventAggregator = eventAggregator;
            _projectRepository = projectRepository;
            _canalRepository = canalRepository;
            _companyInfoRepository = companyInfoRepository;
            _customerInfoRepository = customerInfoRepository;
            _operatorInfoRepository = operatorInfoRepository;
        }

        private void Container_ExportsChanged(object sender, ExportsChangeEventArgs ecea)
        {
            // Once only, so a later change of exports does not subscribe the handlers again.
            _compositionContainer.ExportsChanged -= Container_ExportsChanged;
            _eventAggregator = _compositionContainer.GetExportedValueOrDefault<IEventAggregator>();

            // Pause and stop below reset the same flags, so a paused recording stores no sensor
            // data until it is started again.
            _eventAggregator.GetEvent<VideoSourceRecStartEvent>().Subscribe((e) =>
            {
                if (CommonSettings.SlopeAutoStart)
                {
                    SlopeMeasureStarted = true;
                }
                IsRecords = true;
            });
            _eventAggregator.GetEvent<VideoSourceRecPauseEvent>().Subscribe((e) =>
            {
                if (CommonSettings.SlopeAutoStart)
                {
                    SlopeMeasureStarted = false;
                }
                IsRecords = false;
            });
            _eventAggregator.GetEvent<VideoSourceRecStopEvent>().Subscribe((e) =>
            {
                if (CommonSettings.SlopeAutoStart)
                {
                    SlopeMeasureStarted = false;
                }
                IsRecords = false;
            });
            //Seçili kanal için sensör verisi kaydedilir.
            _eventAggregator.GetEvent<NewSensorDataEvent>().Subscribe(OnNewSensorData);
            _eventAggregator.GetEvent<CommonSettingsChangedEvent>().Subscribe(OnCommonSettingsChanged);
        }

        private void OnCommonSettingsChanged(ModelRepository.Settings.CommonSettings commonSettings)
        {
            CommonSettings = commonSettings;
        }

        private void OnNewSensorData(SensorData data)
        {
            if (IsRecords)
            {
                // A new object is stored instead of the received one, so zeroing its slope below
                // leaves the published reading unchanged for other subscribers.
                SensorData sd = new SensorData()
                { Meter = data.Meter, Slope = data.Slope };

                if (!SlopeMeasureStarted)
                {
                    sd.Slope = 0;
                }
                // Readings are dropped when there is no active project or it has no canals,
                // because GetActiveCanal then returns null.
                var canal = GetActiveCanal();
                if (canal != null)
                {
                    sd.CanalId = canal.Id;

                    // The list is created only so that it is not null; the reading is saved
                    // through the repository and is not added to this list.
                    if (canal.SensorData == null)
                    {
                        canal.SensorData = new List<SensorData>();
                    }
                    _canalRepository.AddCanalSensorData(sd);
                }

            }
        }



        /// <summary>
        ///     Projeleri ilişkileriyle getirir.
        /// </summary>
        public List<Project> GetAll()
        {
            return _projectRepository.GetAll();
        }

        /// <summary>
        ///     Projeleri ilişkileriyle getirir.
        /// </summary>
        public Project GetById(int projectId)
        {
            return _projectRepository.GetById(projectId);
        }

        /// <summary>
        ///     Aktif projeyi kurar.
        /// </summary>
        public void LoadProject(int projectId)
        {
            ActiveProject = GetById(projectId);
        }

        /// <summary>
        ///     Projeyi oluşturur.
        /// </summary>
        public bool CreateProject(Project project)
        {
            var isCreate = false;
            try
            {
                // The identity and creation time are always assigned here, overwriting any values
                // the caller set.
                project.ProjectId = Guid.NewGuid();
                project.CreateDate = DateTime.Now;
                // The name, after Utils.RemoveIllegalFileNameChars, becomes the last folder under
                // either the default project folder or the given Path, so Path ends up naming the
                // project's own folder.
                if (string.IsNullOrEmpty(project.Path))
                {
                    project.Path = Path.Combine(CommonSettings.DefaultProjectFolder, Utils.RemoveIllegalFileNameChars(project.Name));
                }
                else
                {
                    project.Path = Path.Combine(project.Path, Utils.RemoveIllegalFileNameChars(project.Name));
                }

                Utils.CreateFolder(project.Path);

                if (!string.IsNullOrEmpty(project.ImgPath))
                {
                    FileInfo file = new FileInfo(project.ImgPath);
                    if (file.Exists)
                    {
                        // The image is copied with overwrite into the project folder as logo.jpg,
                        // and ImgPath is pointed at the copy; if the source file is missing,
                        // ImgPath stays as given.
                        var targetFilePath = Path.Combine(project.Path, "logo.jpg");
                        file.CopyTo(targetFilePath, true);
                        project.ImgPath = targetFilePath;
                    }
                }

                _projectRepository.Add(project);

                // Looks the project up again by the Id it has after Add, so the new project
                // becomes active and ActiveProjectChangedEvent is published.
                LoadProject(project.Id);
                isCreate = true;
            }
            catch (Exception e)
            {
                // Any failure, from creating the folder to loading the project, returns false;
                // steps already done, such as the created folder or the copied logo, stay in
                // place.
                e.HandleException();
            }
            return isCreate;
        }
        /// <summary>
        ///     Projeyi siler.
        /// </summary>
        public void DeleteProject(Project project)
        {
            using (TransactionScope scope = new TransactionScope())
            {
                // Canals are deleted from the last index to the first before the project itself;
                // they are read here, since a project from GetById holds none.
                project.Canal = _canalRepository.GetAllByProjectId(project.Id);
                for (int i = project.Canal.Count - 1; i >= 0; i--)
                {
                    // The collection is copied to an array on each pass so that it can be indexed.
                    var canal = project.Canal.ToArray()[i];
                    _canalRepository.Delete(canal);
                }
                // Clearing the active project inside the scope publishes ActiveProjectChangedEvent
                // with null before the project row is deleted.
                if (ActiveProject != null && ActiveProject.Id == project.Id)
                    ActiveProject = null;
                _projectRepository.DeleteProject(project);
                scope.Complete();
            }
            // Runs after the scope is disposed, so the folder is removed and the deleted event is
            // published only when no exception left the transaction block. The event is published
            // even when the project was not the active one.
            Utils.DeleteFolder(project.Path);
            _eventAggregator.GetEvent<ActiveProjectDeletedEvent>().Publish(project);
        }

        public Project UpdateProject(Project project)
        {
            if (!string.IsNullOrEmpty(project.ImgPath))
            {
                FileInfo file = new FileInfo(project.ImgPath);
                if (file.Exists)
                {
                    // The logo always lands at logo.jpg in the project folder; when ImgPath
                    // already names that file, as CreateProject leaves it, the copy reads and
                    // writes the same path.
                    var targetFilePath = Path.Combine(project.Path, "logo.jpg");
                    try
                    {
                        file.CopyTo(targetFilePath, true);
                    }
                    catch
                    {
                    }
                    project.ImgPath = targetFilePath;
                }
            }
            else
            {
                // An empty ImgPath removes logo.jpg from the project folder.
                Utils.DeleteFile(Path.Combine(project.Path, "logo.jpg"));
            }
            Project result = _projectRepository.Update(project);
            
           
            // Reloads by this project's Id, so updating any project also makes it the active one
            // and publishes ActiveProjectChangedEvent.
            LoadProject(project.Id);
            return result;
        }

        /// <summary>
        ///     Proje operatör bilgisini tekrar getirir
        /// </summary>
        public void Reload(OperatorInfo operatorInfo)
        {
            // Passing by ref lets the repository replace the reference only inside this method, so
            // the caller sees only changes made to the object itself; the same holds for each
            // Reload overload.
            _projectRepository.Reload(ref operatorInfo);
        }

        /// <summary>
        ///     Proje müşteri bilgisini tekrar getirir
        /// </summary>
        public void Reload(CustomerInfo customerInfo)
        {
            _projectRepository.Reload(ref customerInfo);
        }
        /// <summary>
        ///     Proje bilgisini tekrar getirir
        /// </summary>
        public void Reload(Project project)
        {
            _projectRepository.Reload(ref project);
        }


        /// <summary>
        ///     Proje şirket bilgisi tekrar getirir.
        /// </summary>
        public void Reload(CompanyInfo companyInfo)
        {
            _projectRepository.Reload(ref companyInfo);
        }
    }
}
