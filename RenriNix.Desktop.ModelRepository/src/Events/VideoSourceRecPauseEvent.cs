/*
 * Prism pub-sub event that delivers the Canal concerned to its subscribers.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class VideoSourceRecPauseEvent:PubSubEvent<Canal>
    {
    }
}
