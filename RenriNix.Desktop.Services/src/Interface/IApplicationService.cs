/*
 * Declares lookups that return the full city and district lists as model lists.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.Services.Interface
{
    public interface IApplicationService
    {
        List<City> GetCityList();
        List<District> GetDistrictList();
    }
}
