/*
 * One sensor reading with altitude, slope and meter values, tied to a Canal through CanalId and
 * keyed by a long Id.
 */
using RenriNix.Desktop.ModelRepository.ModelExtension;

namespace RenriNix.Desktop.ModelRepository.Model
{
    public partial class SensorData : IEntity<long>
    {
        public double Altitude { get; set; }
        public long Id { get; set; }
        public int CanalId { get; set; }
        public double Slope { get; set; }
        public double Meter { get; set; }

        public virtual Canal Canal { get; set; }
    }
}
