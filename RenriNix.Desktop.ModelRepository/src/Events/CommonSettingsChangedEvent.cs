/*
 * Prism pub-sub event delivering a CommonSettings instance to its subscribers.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Settings;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class CommonSettingsChangedEvent : PubSubEvent<CommonSettings>
    {
    }
}
