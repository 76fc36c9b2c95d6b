/*
 * Composes the program in a fixed order: the base parts, the service locator over the same
 * container, the project service, the video assemblies, the region views, and then the shell and
 * root controller. Later steps rely on earlier ones; for example, DrawingToolsWindow calls
 * ServiceLocator.Current, so the locator must be set before that window is created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Reflection;
using System.Windows;
using CommonServiceLocator;
using Prism.Events;
using Prism.Regions;
using RenriNix.Desktop.Controllers;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Repository;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.VideoSource.Controller;
using RenriNix.Desktop.Views;

namespace RenriNix.Desktop
{
    /// <summary>
    /// Builds the MEF container of the program's assemblies, with the container itself, an
    /// EventAggregator and the RegionManager exported, and shows the shell. The video module and
    /// the camera are added to the catalog once ProjectService exists: the change of exports is
    /// when ProjectService subscribes to the recording and sensor events.
    /// </summary>
    public class Bootstrapper
    {
        public void Run()
        {
            // Only these four assemblies are searched at first; exports from the video and camera
            // assemblies are not visible until their catalog is added below.
            var catalog = new AggregateCatalog(
                new AssemblyCatalog(Assembly.GetExecutingAssembly()),
                new AssemblyCatalog(typeof(ProjectRepository).Assembly),
                new AssemblyCatalog(typeof(ProjectService).Assembly),
                new AssemblyCatalog(typeof(Utils).Assembly));
            var container = new CompositionContainer(catalog);
            var regionManager = new RegionManager();
            // The batch makes the container, one EventAggregator and the RegionManager importable,
            // and it is composed before any part is resolved so every importer gets these same
            // instances.
            var batch = new CompositionBatch();
            batch.AddExportedValue(container);
            batch.AddExportedValue<IEventAggregator>(new EventAggregator());
            batch.AddExportedValue<IRegionManager>(regionManager);
            container.Compose(batch);
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocatorAdapter(container));

            // The returned service is unused; the call only creates it while the video assemblies
            // are still absent from the catalog.
            container.GetExportedValue<IProjectService>();
            catalog.Catalogs.Add(new AggregateCatalog(
                new AssemblyCatalog(typeof(VideoProcessorController).Assembly),
                new AssemblyCatalog(typeof(Camera.CameraDevice).Assembly)));

            foreach (var export in container.GetExports<object, IViewRegionRegistration>().OrderBy(v => v.Metadata.Order))
            {
                // The factory defers creating each view until Prism fills the region, and the
                // closure captures this iteration's own export.
                regionManager.RegisterViewWithRegion(export.Metadata.RegionName, () => export.Value);
            }

            // This is the same instance that was composed in the batch, so the Closing publication
            // reaches VideoProcessorController's subscription.
            var eventAggregator = container.GetExportedValue<IEventAggregator>();
            var shell = container.GetExportedValue<Shell>();
            // Closing ends a recording, so its video file is finished.
            shell.Closing += (s, e) => eventAggregator.GetEvent<VideoSourceCloseEvent>().Publish(EventArgs.Empty);
            Application.Current.MainWindow = shell;
            shell.Show();
            // Resolved only after the shell is shown; the returned value is not kept.
            container.GetExportedValue<RootRegionController>();
            eventAggregator.GetEvent<ApplicationStartedEvent>().Publish(EventArgs.Empty);
        }

        private class MefServiceLocatorAdapter : ServiceLocatorImplBase
        {
            private readonly CompositionContainer _container;

            public MefServiceLocatorAdapter(CompositionContainer container)
            {
                _container = container;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                // A null key falls back to the type's default MEF contract name; with several
                // exports the first one wins, and with none an ActivationException is raised.
                var export = _container.GetExports(serviceType, null, key ?? AttributedModelServices.GetContractName(serviceType)).FirstOrDefault();
                if (export == null) throw new ActivationException("No export of " + serviceType.FullName + ".");
                return export.Value;
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                // The sequence is lazy, so parts are created only as it is enumerated.
                return _container.GetExports(serviceType, null, null).Select(e => e.Value);
            }
        }
    }
}
