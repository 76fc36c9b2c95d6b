/*
 * CRUD contract for PreDefinedValue records, with one lookup that filters by a type string.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface IPreDefinedValueRepository
    {
        List<PreDefinedValue> GetAll();
        List<PreDefinedValue> GetAllByType(string type);
        PreDefinedValue GetById(int id);
        PreDefinedValue Add(PreDefinedValue preDefinedValue);
        PreDefinedValue Update(PreDefinedValue preDefinedValue);
        /// <summary>
        /// Delete reports its outcome as a bool, while Add and Update return an entity.
        /// </summary>
        bool Delete(PreDefinedValue preDefinedValue);
    }
}
