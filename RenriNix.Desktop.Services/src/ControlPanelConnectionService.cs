/*
 * Reads encoder position and slope from a control panel over DDE, converts them with calibration
 * values from CommonSettings, and publishes the results. A 500 ms read timer requests two items
 * from the DDE server and publishes them as raw SensorData on ControlPanelDataReceivedEvent, which
 * this same service handles in OnDataReceived. A second 500 ms timer reconnects whenever the
 * client is down. OnDataReceived filters slope spikes, applies the slope and position calibration,
 * and publishes while the matching measurement flag is set. SetPosition and ResetPosition write
 * values back to the panel.
 */
using System;
using System.ComponentModel.Composition;
using System.Text;
using System.Threading;
using System.Timers;
using NDde.Client;
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;
using Timer = System.Timers.Timer;

namespace RenriNix.Desktop.Services
{
    [Export(typeof(IControlPanelConnectionService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ControlPanelConnectionService : IControlPanelConnectionService
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ConnectionSettings _connectionSettings;
        private readonly CommonSettings _commonSettings;
        private readonly ISettingService _settingService;
        /// <summary>
        /// Connects to a fixed DDE service and topic. The same client is used by both timers and by
        /// the write methods.
        /// </summary>
        private readonly DdeClient _client = new DdeClient("FaconSvr", "Channel0.Station0.Group0");
        private Timer _connectionCheckTimer;
        private Timer _readTimer;
        /// <summary>
        /// These hold the last accepted slope, how many readings in a row were rejected as spikes
        /// against it, and a counter used to publish every second slope.
        /// </summary>
        private double lastSlope = 0;
        private int lastSlopeCheckCount = 0;
        private long slopeSkipper = 0;
        public double Position { get; private set; }

        public double Slope { get; set; }

        public bool PositionMeasureStarted { get; set; }

        public bool SlopeMeasureStarted { get; set; }

        public int EncoderCalibrationValue { get; set; }

        Thread _controlPanelConnectionThread;

        [ImportingConstructor]
        public ControlPanelConnectionService(IEventAggregator eventAggregator, SettingProvider<CommonSettings> commonSettings, SettingProvider<ConnectionSettings> connectionSettings
            ,ISettingService settingService)
        {
            _eventAggregator = eventAggregator;
            _connectionSettings = connectionSettings.Settings;
            _commonSettings = commonSettings.Settings;
            _settingService = settingService;

            // Readings arrive both from this service's read timer and from any other publisher of
            // this event, such as the TCP client.
            _eventAggregator.GetEvent<ControlPanelDataReceivedEvent>().Subscribe(OnDataReceived);
            _eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Subscribe(OnControlPanelConnectionChanged);
            _eventAggregator.GetEvent<PositionManuelSetEvent>().Subscribe(SetPosition);

            // Both measurements are on from construction, and StartPositionMeasure already
            // publishes PositionMeasureStartEvent here.
            StartSlope();
            StartPositionMeasure();

            _client.Disconnected += _client_Disconnected;

            _connectionCheckTimer = new Timer(500);
            _connectionCheckTimer.Elapsed += _connectionCheckTimer_Elapsed;
            _connectionCheckTimer.Start();

            _readTimer = new Timer(500);
            _readTimer.Elapsed += _readTimer_Elapsed;
            _readTimer.Start();

        }

        /// <summary>
        /// Stops itself for the duration of the read, because each Request can wait up to 1000 ms
        /// and a later tick could otherwise start while this one is still waiting. The timer is
        /// restarted even when a request throws.
        /// </summary>
        private void _readTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _readTimer.Stop();
            try
            {
                if(_client.IsConnected)
                {
                    double dMeter = 0;
                    var meterRead = double.TryParse(_client.Request("DR4096", 1000), out dMeter);
                    double dSlope = 0;
                    // A reading that cannot be parsed is not published as a measurement of 0.
                    if (double.TryParse(_client.Request("R200", 1000), out dSlope) && meterRead)
                    {
                        var sensorData = new SensorData { Meter = dMeter, Slope = dSlope };
                        _eventAggregator.GetEvent<ControlPanelDataReceivedEvent>().Publish(sensorData);
                    }
                }
            }
            catch (Exception)
            {
            }
            _readTimer.Start();
        }

        /// <summary>
        /// Reports the drop and makes sure the check timer runs, so that its next tick reconnects.
        /// </summary>
        private void _client_Disconnected(object sender, DdeDisconnectedEventArgs e)
        {
            _eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Publish(false);
            _connectionCheckTimer.Start();
        }

        private void _connectionCheckTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!_client.IsConnected)
            {
                StartClient();
            }
        }

        /// <summary>
        /// Pauses the check timer, connects, then polls every 500 ms until the client reports
        /// connected, so a call blocks for as long as that takes. If an exception is thrown, the
        /// timer is restarted so the next tick tries again.
        /// </summary>
        public void StartClient()
        {
            try
            {
                _connectionCheckTimer.Stop();
                _client.Connect();
                while (!_client.IsConnected)
                    Thread.Sleep(500);

                _eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Publish(_client.IsConnected);
                _connectionCheckTimer.Start();
            }
            catch
            {
                _connectionCheckTimer.Start();
            }
        }

        /// <summary>
        /// Publishes the state read after disconnecting. The check timer is not stopped, so its
        /// next tick sees the client down and calls StartClient again.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                _client.Disconnect();
                _eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Publish(_client.IsConnected);
            }
            catch (Exception)
            {

            }
        }

        private void OnControlPanelConnectionChanged(bool status)
        {
        }

        public void OnDataReceived(SensorData data)
        {
            if (data != null)
            {
                // Linear calibration: a raw reading equal to SlopeZero maps to 0, and one equal to
                // SlopeOffset maps to 90. For example, SlopeZero 10 and SlopeOffset 55 give a
                // factor of 2, so raw 30 becomes 40. A non-finite result becomes 0.
                var newSlope = (90 / (_commonSettings.SlopeOffset - _commonSettings.SlopeZero)) * (data.Slope - _commonSettings.SlopeZero);
                if (Double.IsInfinity(newSlope) || Double.IsNaN(newSlope))
                    newSlope = 0;

                // Spike filter: a change of more than 2 from the last accepted value is replaced
                // by that value, up to 10 times in a row. With lastSlope 5 and a steady calibrated
                // value of 9, the first 10 readings still yield 5. The 11th is accepted, and 9
                // becomes the new reference.
                if (Math.Abs(newSlope - lastSlope) > 2 && lastSlopeCheckCount < 10)
                {
                    lastSlopeCheckCount++;
                    newSlope = lastSlope;
                }
                else
                {
                    lastSlope = newSlope;
                    lastSlopeCheckCount = 0;
                }

                // A Meter of exactly 0 leaves Position unchanged. Otherwise the reading is offset
                // by PositionZero, divided by EncoderPulseInMeter and negated: PositionZero 1000,
                // EncoderPulseInMeter 200 and Meter 600 give (600 - 1000) / 200 * -1 = 2. Zero
                // pulses per unit yield a non-finite value, which becomes 0.
                if (data.Meter != 0)
                {
                    Position = (data.Meter - _commonSettings.PositionZero) / _commonSettings.EncoderPulseInMeter * -1;
                    if (Double.IsInfinity(Position) || Double.IsNaN(Position))
                        Position = 0;
                }

                // Slope is updated on every reading while measuring, but SlopeChangedEvent goes
                // out only when the counter is even, that is on every second reading.
                if (SlopeMeasureStarted)
                {
                    slopeSkipper++;
                    Slope = newSlope;
                    if (slopeSkipper % 2 == 0)
                    {
                        _eventAggregator.GetEvent<SlopeChangedEvent>().Publish(Slope);
                    }
                }
                // Position events go out on every reading. The sensor data sent with them carries
                // the filtered slope even when slope measuring is stopped.
                if(PositionMeasureStarted)
                {
                    _eventAggregator.GetEvent<PositionChangedEvent>().Publish(Position);
                    _eventAggregator.GetEvent<NewSensorDataEvent>().Publish(new SensorData() { Meter = Position, Slope = newSlope });
                }
            }
        }

        public void StartSlope()
        {
            SlopeMeasureStarted = true;
        }

        public void StopSlope()
        {
            SlopeMeasureStarted = false;
        }

        public void StartPositionMeasure()
        {
            PositionMeasureStarted = true;
            _eventAggregator.GetEvent<PositionMeasureStartEvent>().Publish(null);
        }

        public void StopPositionMeasure()
        {
            PositionMeasureStarted = false;
            _eventAggregator.GetEvent<PositionMeasureStopEvent>().Publish(null);
        }

        /// <summary>
        /// Writes the raw counter value that OnDataReceived maps back to the given position. With
        /// PositionZero 1000 and EncoderPulseInMeter 200, position 2 writes 600. Convert.ToInt32
        /// rounds to the nearest integer, with ties to even. The read timer stays paused while the
        /// value is written and is restarted even if the write fails.
        /// </summary>
        public void SetPosition(double position)
        {
            _readTimer.Stop();
            Position = position;
            try
            {
                if (_client.IsConnected)
                {
                    var positionValue = Convert.ToInt32(_commonSettings.PositionZero - _commonSettings.EncoderPulseInMeter * position).ToString();
                    _client.Poke("DR4096", positionValue, 1000);
                }
            }
            catch (Exception)
            {
            }
            _readTimer.Start();
        }

        /// <summary>
        /// Runs a three-step write sequence with 100 ms pauses, then sets PositionZero to 0, saves
        /// it and announces the changed settings. The settings change only when connected, while
        /// Position 0 is published in every case, including after a swallowed error.
        /// </summary>
        public void ResetPosition()
        {
            Position = 0;
            try
            {
                if (_client.IsConnected)
                {
                    _client.TryPoke("M1941", Encoding.ASCII.GetBytes("1\0"), 1, 1000);
                    Thread.Sleep(100);
                    _client.TryPoke("DR4096", Encoding.ASCII.GetBytes("0\0"), 1, 1000);
                    Thread.Sleep(100);
                    _client.TryPoke("M1941", Encoding.ASCII.GetBytes("0\0"), 1, 1000);
                    _commonSettings.PositionZero = 0;
                    _settingService.SaveSetting(_commonSettings);
                    _eventAggregator.GetEvent<CommonSettingsChangedEvent>().Publish(_commonSettings);
                }
            }
            catch (Exception)
            {
            }
            _eventAggregator.GetEvent<PositionChangedEvent>().Publish(Position);
        }

        /// <summary>
        /// Stops both measurements, so OnDataReceived keeps updating Position but publishes
        /// nothing, and clears EncoderCalibrationValue.
        /// </summary>
        public void EncoderCalibration()
        {
            StopSlope();
            StopPositionMeasure();
            EncoderCalibrationValue = 0;
        }
    }
}
