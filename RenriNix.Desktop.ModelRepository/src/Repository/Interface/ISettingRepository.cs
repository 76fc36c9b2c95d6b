/*
 * Persistence contract for Setting; Insert, Update and Delete return nothing, and deletion goes by
 * id rather than by entity.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface ISettingRepository
    {
        List<Setting> GetAll();
        void Insert(Setting setting);
        void Update(Setting setting);

        void Delete(int settingId);

        Setting GetById(int settingId);
    }
}
