/*
 * Declares canal storage calls: canals are listed per project, fetched by id, created, updated,
 * deleted, reloaded or copied together with a video file path. Canal details and sensor data have
 * their own calls.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.Services.Interface
{
    public interface ICanalService
    {
        List<Canal> GetAllByProjectId(int projectId);

        Canal GetById(int id);

        Canal Create(Canal canal);

        bool Delete(Canal canal);

        Canal Update(Canal canal);

        void Reload(Canal canal);

        Canal CopyCanal(Canal canal, string videoFilePath);

        #region Canal Detail

        List<CanalDetail> GetCanalDetailsByCanalId(int canalId);

        CanalDetail CreateCanalDetail(CanalDetail canalDetail);

        bool DeleteCanalDetail(CanalDetail canalDetail);

        CanalDetail UpdateCanalDetail(CanalDetail canalDetail);

        #endregion Canal Detail

        #region Sensor Data

        /// <summary>
        /// Sensor data is cleared by canal id, read through a whole Canal, and added or removed one
        /// SensorData item at a time, each reporting success as a bool.
        /// </summary>
        bool ClearCanalSensorData(int canalId);

        List<SensorData> GetCanalSensorData(Canal canal);

        bool AddCanalSensorData(SensorData data);

        bool RemoveCanalSensorData(SensorData data);

        #endregion Sensor Data
    }
}
