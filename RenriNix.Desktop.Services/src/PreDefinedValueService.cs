/*
 * Gives the application access to predefined values, which can be listed all at once or filtered
 * by a type string. Every method passes its argument straight to IPreDefinedValueRepository and
 * returns the repository's result unchanged, adding no caching, checks or events of its own.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace RenriNix.Desktop.Services
{
    /// <summary>
    /// MEF exports this under IPreDefinedValueService with a shared creation policy, so one
    /// instance per container goes to every importer.
    /// </summary>
    [Export(typeof(IPreDefinedValueService)), PartCreationPolicy(CreationPolicy.Shared)]
    public class PreDefinedValueService : IPreDefinedValueService
    {
        private readonly IEventAggregator _eventAggregator;

        private readonly IPreDefinedValueRepository _preDefinedValueRepository;

        private readonly CommonSettings _commonSettings;


        /// <summary>
        /// MEF builds the service through this constructor; the settings object is read once here,
        /// so a later replacement of the provider's Settings is not seen.
        /// </summary>
        [ImportingConstructor]
        public PreDefinedValueService(IEventAggregator eventAggregator, IPreDefinedValueRepository preDefinedValueRepository, SettingProvider<CommonSettings> commonSettings)
        {
            _eventAggregator = eventAggregator;
            _preDefinedValueRepository = preDefinedValueRepository;
            _commonSettings = commonSettings.Settings;
        }


        public List<PreDefinedValue> GetAll()
        {
            return _preDefinedValueRepository.GetAll();
        }

        public List<PreDefinedValue> GetAllByType(string type)
        {
            return _preDefinedValueRepository.GetAllByType(type);
        }

        public PreDefinedValue GetById(int id)
        {
            return _preDefinedValueRepository.GetById(id);
        }

        public PreDefinedValue Add(PreDefinedValue preDefinedValue)
        {
            return _preDefinedValueRepository.Add(preDefinedValue);
        }

        public PreDefinedValue Update(PreDefinedValue preDefinedValue)
        {
            return _preDefinedValueRepository.Update(preDefinedValue);
        }

        public bool Delete(PreDefinedValue preDefinedValue)
        {
            return _preDefinedValueRepository.Delete(preDefinedValue);
        }
    }
}
