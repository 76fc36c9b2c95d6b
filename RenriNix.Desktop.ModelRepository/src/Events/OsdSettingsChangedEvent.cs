/*
 * Prism pub-sub event delivering an OsdSettings instance to its subscribers.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Settings;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class OsdSettingsChangedEvent : PubSubEvent<OsdSettings>
    {
    }
}
