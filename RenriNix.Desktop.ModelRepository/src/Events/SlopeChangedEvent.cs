/*
 * Prism pub-sub event carrying one double value to its subscribers.
 */
using Prism.Events;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class SlopeChangedEvent:PubSubEvent<double>
    {
    }
}
