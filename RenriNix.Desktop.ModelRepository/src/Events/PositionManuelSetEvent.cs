/*
 * Prism pub-sub event with a double payload, set apart from PositionChangedEvent by type.
 */
using Prism.Events;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class PositionManuelSetEvent:PubSubEvent<double>
    {
    }
}
