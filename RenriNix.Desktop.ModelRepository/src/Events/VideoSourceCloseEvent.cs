/*
 * Prism pub-sub event that is published with an EventArgs payload and no data.
 */
using Prism.Events;
using System;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class VideoSourceCloseEvent:PubSubEvent<EventArgs>
    {
    }
}
