namespace RenriNix.Desktop.Infrastructure.Curves
{
    /// <summary>
    /// A scalar Kalman filter for a value that is expected to stay constant between readings
    /// (the slope), with fixed process and measurement noise.
    /// </summary>
    public static class SimpleKalman
    {
        private const double PROCESS_NOISE = 0.01;
        private const double MEASUREMENT_NOISE = 0.1;
        private const double INITIAL_ERROR = 1.0;

        private static double _estimate;
        private static double _error = INITIAL_ERROR;

        /// <summary>
        /// Returns the filter to its initial state: estimate 0 with a large error, so the next
        /// reading is mostly taken as it is.
        /// </summary>
        public static void Reset()
        {
            _estimate = 0;
            _error = INITIAL_ERROR;
        }

        /// <summary>
        /// Adds one reading and returns the new estimate.
        /// </summary>
        public static double Update(double measurement)
        {
            _error += PROCESS_NOISE;
            var gain = _error / (_error + MEASUREMENT_NOISE);
            _estimate += gain * (measurement - _estimate);
            _error *= 1 - gain;
            return _estimate;
        }
    }
}
