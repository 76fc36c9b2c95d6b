/*
 * Contract with one operation: delete a CustomerInfo and return a bool.
 */
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface ICustomerInfoRepository
    {
        bool Delete(CustomerInfo ci);
    }
}
