/*
 * Prism pub-sub event delivering a Canal; its own type keeps its subscribers separate.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class CanalCreatedEvent : PubSubEvent<Canal>
    {
    }
}
