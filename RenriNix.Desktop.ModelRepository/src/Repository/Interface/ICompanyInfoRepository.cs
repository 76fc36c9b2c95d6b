/*
 * Contract with one operation: delete a CompanyInfo and report the result as a bool.
 */
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface ICompanyInfoRepository
    {
        bool Delete(CompanyInfo ci);        
    }
}
