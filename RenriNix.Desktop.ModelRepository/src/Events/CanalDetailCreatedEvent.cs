/*
 * Prism pub-sub event delivering a CanalDetail payload to its subscribers.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class CanalDetailCreatedEvent : PubSubEvent<CanalDetail>
    { }
}
