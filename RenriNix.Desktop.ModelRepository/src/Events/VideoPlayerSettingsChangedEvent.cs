/*
 * Prism pub-sub event that is published with an empty EventArgs payload.
 */
using Prism.Events;
using System;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class VideoPlayerSettingsChangedEvent:PubSubEvent<EventArgs>
    {
    }
}
