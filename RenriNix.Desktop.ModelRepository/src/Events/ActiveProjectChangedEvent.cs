/*
 * Prism pub-sub event type; publishing it hands a Project to subscribers.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ActiveProjectChangedEvent : PubSubEvent<Project>
    {
    }
}
