/*
 * Declares storage for predefined values. They can be read all at once, filtered by a type string
 * or fetched by id, and can be added, updated or deleted.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.Services.Interface
{
    public interface IPreDefinedValueService
    {
        List<PreDefinedValue> GetAll();

        List<PreDefinedValue> GetAllByType(string type);

        PreDefinedValue GetById(int id);

        PreDefinedValue Add(PreDefinedValue preDefinedValue);

        PreDefinedValue Update(PreDefinedValue preDefinedValue);

        bool Delete(PreDefinedValue preDefinedValue);
    }
}
