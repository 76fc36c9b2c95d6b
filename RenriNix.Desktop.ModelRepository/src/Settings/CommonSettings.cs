/*
 * Holds general settings as plain auto-properties without validation, and unset values keep type
 * defaults: a null folder, zero numbers and a false flag.
 */
namespace RenriNix.Desktop.ModelRepository.Settings
{
    public class CommonSettings : ISettings
    {
        public string DefaultProjectFolder { get; set; }

        public int MotorSpeed { get; set; }

        public double SlopeZero { get; set; }

        public double SlopeOffset { get; set; }

        public int PositionZero { get; set; }

        public int EncoderPulseInMeter { get; set; }

        public bool SlopeAutoStart { get; set; }
    }
}
