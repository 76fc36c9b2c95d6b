/*
 * Declares project management around one active project and a settable active canal. Projects are
 * listed, fetched or loaded by id, created, updated and deleted. The project and its operator,
 * customer and company records each have a Reload overload.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.Services.Interface
{
    public interface IProjectService
    {
        bool SlopeMeasureStarted { get; set; }
        /// <summary>
        /// Has no setter on this interface, so callers change the active project only through other
        /// members such as LoadProject.
        /// </summary>
        Project ActiveProject { get; }

        void SetActiveCanal(Canal canal);

        Canal GetActiveCanal();

        List<Project> GetAll();

        Project GetById(int projectId);

        void LoadProject(int projectId);

        bool CreateProject(Project project);

        Project UpdateProject(Project project);

        void DeleteProject(Project project);

        void Reload(OperatorInfo operatorInfo);

        void Reload(Project project);

        void Reload(CustomerInfo customerInfo);

        void Reload(CompanyInfo companyInfo);
    }
}
