/*
 * Exposes city and district lists to the rest of the desktop application as one shared MEF part,
 * passing each request straight to the imported application repository.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Repository.Interface;
using RenriNix.Desktop.Services.Interface;

namespace RenriNix.Desktop.Services
{
    [Export(typeof(IApplicationService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ApplicationService : IApplicationService
    {
        /// <summary>
        /// MEF fills this after construction, and both list methods dereference it, so it must be
        /// set before either is called.
        /// </summary>
        [Import]
        public IApplicationRepository ApplicationRepository { get; set; }

        public List<City> GetCityList()
        {
            return ApplicationRepository.GetCityList();
        }

        public List<District> GetDistrictList()
        {
            return ApplicationRepository.GetDistrictList();
        }
    }
}
