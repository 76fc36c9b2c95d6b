/*
 * Prism pub-sub event carrying a single bool flag to subscribers.
 */
using Prism.Events;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ControlPanelConnectionChangedEvent : PubSubEvent<bool>
    {
    }
}
