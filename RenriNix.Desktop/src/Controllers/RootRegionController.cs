/*
 * Wires the app's Prism regions to their views and, once a project becomes active, closes the
 * backstage and brings the main window forward in the root region. The constructor registers each
 * region's view and subscribes to the startup and active-project events. It must therefore run
 * before those events are published for the handlers to see them.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using CommonServiceLocator;
using Prism.Events;
using Prism.Regions;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ViewModels;
using RenriNix.Desktop.Views;

namespace RenriNix.Desktop.Controllers
{
    [Export]
    public class RootRegionController
    {
        private readonly IRegionManager _regionManager;
        private readonly IEventAggregator _eventAggregator;
        private readonly IServiceLocator _serviceLocator;

        [ImportingConstructor]
        public RootRegionController(IRegionManager regionManager, IEventAggregator eventAggregator)
        {
            _regionManager = regionManager;
            _eventAggregator = eventAggregator;
            // Resolved once here and reused by the handlers, so the locator must already be set
            // when the container builds this controller.
            _serviceLocator = ServiceLocator.Current;
            

            _eventAggregator.GetEvent<ApplicationStartedEvent>().Subscribe(OnApplicationStarted);
            _eventAggregator.GetEvent<ActiveProjectChangedEvent>().Subscribe(OnProjectLoaded);
            

            //register region
            _regionManager.RegisterViewWithRegion("RootRegion", typeof(Startup));
            // Both views sit in the same root region, and OnProjectLoaded later picks the main
            // window by activating it.
            _regionManager.RegisterViewWithRegion("RootRegion", typeof(MainWindow));

            _regionManager.RegisterViewWithRegion("StartupProjectListRegion", typeof(ProjectListView));
            // The project list view type is registered for both the startup screen's region and
            // the backstage region.
            _regionManager.RegisterViewWithRegion("BackStageProjectListRegion", typeof(ProjectListView));
            _regionManager.RegisterViewWithRegion("CanalListViewRegion", typeof(CanalList));
            _regionManager.RegisterViewWithRegion("CanalDetailListViewRegion", typeof(CanalDetailList));
            _regionManager.RegisterViewWithRegion("GaugeRegion", typeof(Gauge));
            _regionManager.RegisterViewWithRegion("VideoPlayerRegion", typeof(VideoSource.Views.VideoSourcePlayer));
            _regionManager.RegisterViewWithRegion("SecondScreenVideoPlayerRegion", typeof(SecondScreenVideo));
            _regionManager.RegisterViewWithRegion("ConnectionStatusRegion", typeof(ConnectionStatus));
        }

        
        public void OnApplicationStarted(EventArgs e)
        {
        }

        public void OnProjectLoaded(Project project)
        {
            var mainVm = _serviceLocator.GetInstance<MainWindowViewModel>();
            mainVm.BackStageIsOpen = false;

            // The root region is looked up by name on each call. The order here is: close the
            // backstage, activate the main window, then start the video source.
            var region = _regionManager.Regions.FirstOrDefault(r => r.Name == "RootRegion");
            region.Activate(_serviceLocator.GetInstance<MainWindow>());

            // The start event carries no payload, so its subscribers receive null.
            _eventAggregator.GetEvent<VideoSourceStartEvent>().Publish(null);
        }
    }

    
}
