using Prism.Interactivity.InteractionRequest;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.Infrastructure.Notifications
{
    /// <summary>
    /// Opens the project form on an existing project.
    /// </summary>
    public class ProjectInfoEditNotification : Notification
    {
        public Project Project { get; set; }
    }
}
