/*
 * Gives the application access to canals, their detail rows and their recorded sensor data,
 * exported as one shared MEF part. Most methods pass straight through to ICanalRepository. Delete
 * and Update also announce the change on the event aggregator, and DeleteCanalDetail removes the
 * detail's picture files after the record is gone. Delete and DeleteCanalDetail turn any exception
 * into a false result, while the other methods let repository exceptions reach the caller.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;
using Prism.Events;

namespace RenriNix.Desktop.Services
{
    [Export(typeof(ICanalService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class CanalService : ICanalService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ICanalRepository _canalRepository;
        private readonly CommonSettings _commonSettings;

        [ImportingConstructor]
        public CanalService(IEventAggregator eventAggregator, ICanalRepository canalRepository, SettingProvider<CommonSettings> commonSettings)
        {
            _eventAggregator = eventAggregator;
            _canalRepository = canalRepository;
            _commonSettings = commonSettings.Settings;
        }

        public List<Canal> GetAllByProjectId(int projectId)
        {
            return _canalRepository.GetAllByProjectId(projectId);
        }

        public Canal GetById(int id)
        {
            return _canalRepository.GetById(id);
        }
        /// <summary>
        /// Returns the same instance that was passed in, after the repository's Add has run on it.
        /// No event is published for creation.
        /// </summary>
        public Canal Create(Canal canal)
        {
            _canalRepository.Add(canal);
            return canal;
        }

        /// <summary>
        /// Returns false when the repository reports no deletion or throws. CanalDeletedEvent is
        /// published only after the repository reports success, so subscribers hear only of canals
        /// it reported as deleted.
        /// </summary>
        public bool Delete(Canal canal)
        {
            var result = true;
            try
            {
                if (_canalRepository.Delete(canal))
                {
                    _eventAggregator.GetEvent<CanalDeletedEvent>().Publish(canal);
                    canal = null;

                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// The event carries the canal passed in, not the repository's return value, and is
        /// published only if the repository call did not throw.
        /// </summary>
        public Canal Update(Canal canal)
        {
            var result = _canalRepository.Update(canal);
            _eventAggregator.GetEvent<CanalUpdatedEvent>().Publish(canal);
            return result;
        }

        public void Reload(Canal canal)
        {
            _canalRepository.Reload(ref canal);
        }

        public Canal CopyCanal(Canal canal, string videoFilePath)
        {
            return _canalRepository.CopyCanal(canal, videoFilePath);
        }

        public List<CanalDetail> GetCanalDetailsByCanalId(int canalId)
        {
            return _canalRepository.GetCanalDetailsByCanalId(canalId);
        }

        public CanalDetail CreateCanalDetail(CanalDetail canalDetail)
        {
            return _canalRepository.CreateCanalDetail(canalDetail);
        }

        /// <summary>
        /// Picture files are deleted only after the record is removed, and each one only when its
        /// path is non-empty. If deleting a file throws, the method returns false although the
        /// record is already deleted. In that case a failure on the first picture also skips the
        /// second.
        /// </summary>
        public bool DeleteCanalDetail(CanalDetail canalDetail)
        {
            var result = true;
            try
            {
                if (_canalRepository.DeleteCanalDetail(canalDetail))
                {
                    if (!string.IsNullOrEmpty(canalDetail.Picture1))
                    {
                        Utils.DeleteFile(canalDetail.Picture1);
                    }
                    if (!string.IsNullOrEmpty(canalDetail.Picture2))
                    {
                        Utils.DeleteFile(canalDetail.Picture2);
                    }
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }
            return result;
        }

        public CanalDetail UpdateCanalDetail(CanalDetail canalDetail)
        {
            return _canalRepository.UpdateCanalDetail(canalDetail);
        }

        public bool ClearCanalSensorData(int canalId)
        {
            return _canalRepository.ClearCanalSensorData(canalId);
        }

        public List<SensorData> GetCanalSensorData(Canal canal)
        {
            return _canalRepository.GetCanalSensorData(canal);
        }

        public bool AddCanalSensorData(SensorData data)
        {
            return _canalRepository.AddCanalSensorData(data);
        }

        public bool RemoveCanalSensorData(SensorData data)
        {
            return _canalRepository.RemoveCanalSensorData(data);
        }

    }
}
