/*
 * Prism pub-sub event with a CanalDetail payload, set apart from CanalDetailCreatedEvent by type.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class CanalDetailCreatingEvent : PubSubEvent<CanalDetail>
    {
    }
}
