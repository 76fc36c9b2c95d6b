/*
 * Prism pub-sub event carrying a SensorData record to its subscribers.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class NewSensorDataEvent : PubSubEvent<SensorData>
    { }
}
