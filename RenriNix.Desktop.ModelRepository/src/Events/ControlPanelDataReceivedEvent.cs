/*
 * Prism pub-sub event carrying a SensorData record, set apart from NewSensorDataEvent by type.
 */
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Model;

namespace RenriNix.Desktop.ModelRepository.Events
{
    public class ControlPanelDataReceivedEvent:PubSubEvent<SensorData>
    {
    }
}
