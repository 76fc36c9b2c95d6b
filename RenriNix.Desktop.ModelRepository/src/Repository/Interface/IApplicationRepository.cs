/*
 * Read-only lookup contract that returns City and District records as lists.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface IApplicationRepository
    {
        List<City> GetCityList();
        List<District> GetDistrictList();
    }
}
