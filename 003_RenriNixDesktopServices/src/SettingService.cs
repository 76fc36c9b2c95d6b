using System;
using System.ComponentModel.Composition;
using System.Linq;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;

namespace RenriNix.Desktop.Services
{
    [Export]
    public class SettingExportFactoryInstantiator<T> : IPartImportsSatisfiedNotification
    {
        private T _instance;

        [Import]
        private ISettingService _settingService { get; set; }

        private ExportLifetimeContext<T> lifeTime;

        public ExportFactory<T> Factory
        {
            get
            {
                // Each call builds a new factory; every export reloads the setting through the
                // setting service.
                return new ExportFactory<T>(() =>
                {
                    // Only types implementing ISettings can be created; others throw when an
                    // export is made.
                    if (!typeof(T).GetInterfaces().Contains(typeof(ISettings)))
                        throw new NotSupportedException("hopa");
                    return new Tuple<T, Action>((T)_settingService.LoadSetting(typeof(T)), () =>
                    {
                        // Disposing the export clears the cached value so the next read reloads
                        // it.
                        _instance = default(T);
                    });
                });
            }
        }

        public T Instance
        {
            get
            {
                // Recreates lazily after disposal, but only once imports have been satisfied.
                if (_instance == null && lifeTime != null)
                {
                    OnImportsSatisfied();
                }

                return _instance;
            }
        }
         
        public void OnImportsSatisfied()
        {
            lifeTime = this.Factory.CreateExport();
            _instance = lifeTime.Value;
        }

        public bool DisposeOnDemand()
        {
            // False when no export was ever created.
            if (lifeTime == null)
                return false;
            lifeTime.Dispose();
            // Reading Instance reloads the setting, so this is true only when loading yields null.
            return (Instance == null);
        }
    }

    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public class SettingProvider<T>
        where T : ISettings
    {
        [Import]
        private SettingExportFactoryInstantiator<T> SettingFactory { get; set; }

        public T Settings
        {
            get { return SettingFactory.Instance; }
        }

        /// <summary>
        /// After this call the next Settings read loads a new instance.
        /// </summary>
        public void Refresh()
        {
            SettingFactory.DisposeOnDemand();
        }
    }
}
