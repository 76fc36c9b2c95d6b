/*
 * Prism pub-sub event delivering a Canal to subscribers of this type.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class CanalDeletedEvent : PubSubEvent<Canal>
    {
    }
}
