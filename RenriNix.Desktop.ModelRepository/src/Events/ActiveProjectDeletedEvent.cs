/*
 * Prism pub-sub event with a Project payload, set apart from ActiveProjectChangedEvent only by
 * type.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ActiveProjectDeletedEvent : PubSubEvent<Project>
    {
    }
}
