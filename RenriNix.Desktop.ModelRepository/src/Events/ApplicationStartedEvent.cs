/*
 * Prism pub-sub event whose payload is a plain EventArgs carrying no data.
 */
using Prism.Events;
using System;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ApplicationStartedEvent : PubSubEvent<EventArgs>
    {
    }
}
