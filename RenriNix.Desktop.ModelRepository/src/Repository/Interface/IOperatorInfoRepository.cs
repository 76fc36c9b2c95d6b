/*
 * Contract with one operation: delete an OperatorInfo and return a bool.
 */
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Repository.Interface
{
    public interface IOperatorInfoRepository
    {
        bool Delete(OperatorInfo oi);
    }
}
