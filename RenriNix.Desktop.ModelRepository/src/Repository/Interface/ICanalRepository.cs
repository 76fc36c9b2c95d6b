/*
 * Contract for canal persistence: CRUD by Project, operations on child CanalDetail records, and
 * adding, removing and clearing SensorData.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface ICanalRepository
    {
        List<Canal> GetAllByProjectId(int projectId);
        Canal GetById(int id);
        Canal Add(Canal canal);
        Canal Update(Canal canal);
        bool Delete(Canal canal);
        /// <summary>
        /// The Canal is passed by ref, so an implementation can replace the caller's reference.
        /// </summary>
        void Reload(ref Canal canal);
        Canal CopyCanal(Canal canal, string videoFilePath);

        List<CanalDetail> GetCanalDetailsByCanalId(int canalId);

        CanalDetail CreateCanalDetail(CanalDetail canalDetail);

        bool DeleteCanalDetail(CanalDetail canalDetail);

        CanalDetail UpdateCanalDetail(CanalDetail canalDetail);

        bool ClearCanalSensorData(int canalId);
        bool AddCanalSensorData(SensorData data);
        bool RemoveCanalSensorData(SensorData data);
        /// <summary>
        /// This method takes the whole Canal, while ClearCanalSensorData takes only the canal's id.
        /// </summary>
        List<SensorData> GetCanalSensorData(Canal canal);
    }
}
