/*
 * Id contract shared by Canal, CanalDetail and SensorData, plus the PreDefinedValueType names.
 */
namespace RenriNix.Desktop.ModelRepository.ModelExtension
{
    public interface IEntity<T>
    {
        T Id { get; set; }
    }

    public enum PreDefinedValueType
    {
        DuctType, DuctDiameter, ImagingReason, Weather, ControlType, SystemObservation
    }
}
