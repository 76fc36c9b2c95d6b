/*
 * Declares a control-panel connection that reports a position and a slope. Each measurement has
 * start and stop calls and a started flag. Position is read-only here, while Slope can also be
 * set.
 */
namespace RenriNix.Desktop.Services.Interface
{
    public interface IControlPanelConnectionService
    {
        bool PositionMeasureStarted { get; set; }

        bool SlopeMeasureStarted { get; set; }

        /// <summary>
        /// Zeroes the measured position.
        /// </summary>
        void ResetPosition();

        double Position { get; }
        double Slope { get; set; }

        void StartSlope();

        void StopSlope();

        void StartPositionMeasure();

        void StopPositionMeasure();

        void EncoderCalibration();
 
        void Disconnect();
    }
}
