/*
 * Prism pub-sub event delivering a ConnectionSettings instance to its subscribers.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Settings;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ConnectionSettingsChangedEvent : PubSubEvent<ConnectionSettings>
    {
    }
}
