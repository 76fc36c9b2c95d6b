/*
 * Prism pub-sub event type; subscribers receive the published Canal instance.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ActiveCanalChangedEvent : PubSubEvent<Canal>
    {
    }
}
