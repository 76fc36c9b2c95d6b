/*
 * Prism pub-sub event with a data-free EventArgs payload for its subscribers.
 */
using Prism.Events;
using System;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class VideoSourceStartEvent:PubSubEvent<EventArgs>
    {

    }
    
}
