/*
 * Prism pub-sub event that delivers a Canal to subscribers of this type.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class VideoSourceRecStopEvent:PubSubEvent<Canal>
    {
    }
}
