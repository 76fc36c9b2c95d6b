/*
 * Defines a two-member direction enum and a Prism event that publishes it.
 */
using Prism.Events;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public enum CanalSelectDirection
    {
        Prev, Next
    }
    public class MoveCanalSelectionEvent : PubSubEvent<CanalSelectDirection>
    {
    }
}
