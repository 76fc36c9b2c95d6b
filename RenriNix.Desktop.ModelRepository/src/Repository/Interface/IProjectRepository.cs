/*
 * Persistence contract for Project with CRUD operations and ref-based reloads for a Project and
 * its linked info records.
 */
using RenriNix.Desktop.ModelRepository.Model;
using System.Collections.Generic;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface IProjectRepository
    {
        List<Project> GetAll();
        Project GetById(int projectId);
        Project Add(Project project);
        Project Update(Project project);
        void DeleteProject(Project project);

        /// <summary>
        /// Each Reload takes its argument by ref, so the caller's variable may be replaced.
        /// </summary>
        void Reload(ref OperatorInfo operatorInfo);
        void Reload(ref Project project);
        void Reload(ref CustomerInfo customerInfo);
        void Reload(ref CompanyInfo companyInfo);
    }
}
