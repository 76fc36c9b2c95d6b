/*
 * Prism pub-sub event whose payload is a single int value.
 */
using Prism.Events;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ChangeTabIndexEvent : PubSubEvent<int>
    { }
}
