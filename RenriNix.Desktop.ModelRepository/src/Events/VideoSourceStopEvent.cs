/*
 * Prism pub-sub event with an EventArgs payload that carries no data.
 */
using Prism.Events;
using System;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class VideoSourceStopEvent : PubSubEvent<EventArgs>
    {
    }
}
