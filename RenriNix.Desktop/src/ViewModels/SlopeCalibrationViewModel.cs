/*
 * Dialog model for calibrating the slope sensor. It follows two live values from the event
 * aggregator: the slope field of each ControlPanelDataReceivedEvent reading, shown as SensorValue,
 * and each SlopeChangedEvent value, shown as Slope. The user edits Zero and Offset, which start
 * from the common settings. SlopeCalibration copies Zero and Offset into the settings, saves them
 * and publishes CommonSettingsChangedEvent.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Properties;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class SlopeCalibrationViewModel : BindableBase, IInteractionRequestAware
    {

        private readonly IEventAggregator _eventAggregator;
        private readonly CommonSettings _commonSettings;
        private readonly IControlPanelConnectionService _controlPanelService;
        private readonly ISettingService _settingService;

        public ICommand SlopeCalibrationCmd { get; set; }

        private INotification _notification;
        public INotification Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                SetProperty(ref _notification, value);
                // An empty name refreshes every binding, so the view shows the current readings
                // and settings whenever a notification is assigned.
                RaisePropertyChanged("");
            }
        }

        private double _sensorValue;
        private double _slope;
        private double _zero;
        private double _offset;

        public Action FinishInteraction { get; set; }

        public double SensorValue
        {
            get
            {
                return _sensorValue;
            }

            set
            {
                SetProperty(ref _sensorValue, value);
            }
        }

        public double Slope
        {
            get { return _slope; }
            set { SetProperty(ref _slope, value); }
        }

        public double Zero
        {
            get
            {
                return _zero;
            }

            set
            {
                SetProperty(ref _zero, value);
            }
        }

        public double Offset
        {
            get
            {
                return _offset;
            }

            set
            {
                SetProperty(ref _offset, value);
            }
        }

        [ImportingConstructor]
        public SlopeCalibrationViewModel(
            IEventAggregator eventAggregator,
            IApplicationService applicationService,
            SettingProvider<CommonSettings> commonSettings,
            IControlPanelConnectionService controlPanelService,
            ISettingService settingService
            )
        {
            _eventAggregator = eventAggregator;
            _commonSettings = commonSettings.Settings;
            _controlPanelService = controlPanelService;
            _settingService = settingService;
            // The backing fields are set directly, so no change notification is raised during
            // construction.
            _zero = _commonSettings.SlopeZero;
            _offset = _commonSettings.SlopeOffset;
            SlopeCalibrationCmd = new DelegateCommand(SlopeCalibration);
            // Prism's default subscription runs the handler on the thread that publishes the
            // event. Only the Slope member of each SensorData reading is kept, and each new
            // reading replaces the previous one.
            _eventAggregator.GetEvent<Desktop.ModelRepository.Events.ControlPanelDataReceivedEvent>().Subscribe((SensorData s) => { SensorValue = s.Slope; });


            // Slope only displays the latest published value; SlopeCalibration does not read it.
            _eventAggregator.GetEvent<Desktop.ModelRepository.Events.SlopeChangedEvent>().Subscribe((double s) =>
            {
                Slope = s;
            });
        }

        /// <summary>
        /// Uses the backing fields, which hold whatever the user last entered through Zero and
        /// Offset.
        /// </summary>
        public void SlopeCalibration()
        {
            try
            {
                // These assignments happen before saving, so a failed save leaves the new values
                // in memory but not on disk; the error is shown to the user.
                _commonSettings.SlopeZero = _zero;
                _commonSettings.SlopeOffset = _offset;
                _settingService.SaveSetting(_commonSettings);
                // Publishing comes after the save, so listeners hear only of values that were
                // written successfully.
                _eventAggregator.GetEvent<Desktop.ModelRepository.Events.CommonSettingsChangedEvent>().Publish(_commonSettings);
            }
            catch (Exception e)
            {
                MessageBox.Show("Eğim kalibrasyonu kaydedilemedi: " + e.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }
    }
}
