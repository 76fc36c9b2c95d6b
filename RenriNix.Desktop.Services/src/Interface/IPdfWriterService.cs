/*
 * Declares report output: a general Write and a slope chart for one project's canal.
 */
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.Services.Interface
{
    public interface IPdfWriterService
    {
        void Write();
        void ShowSlopeChart(Project project, Canal canal);
    }
}
