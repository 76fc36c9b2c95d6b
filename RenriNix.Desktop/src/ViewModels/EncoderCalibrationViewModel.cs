/*
 * Measures how many encoder pulses make up one meter and saves that figure as a common setting.
 * From construction on, it listens for control panel data and keeps the latest meter reading. One
 * command alternates on each press: the first captures a start reading, the second captures an end
 * reading. The second press then stores their distance, saves the settings, announces the change
 * and closes the interaction.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using Prism.Interactivity.InteractionRequest;
using System.ComponentModel.Composition;
using System.Windows.Input;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.ModelRepository.Settings;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class EncoderCalibrationViewModel : BindableBase, IInteractionRequestAware
    {
        #region constructors, destructors, privates, events

        private readonly IEventAggregator _eventAggregator;

        private readonly CommonSettings _commonSettings;

        private readonly IControlPanelConnectionService _controlPanelService;

        private readonly ISettingService _settingService;

        /// <summary>
        /// Latest reading set by OnEncoderDataReceived; it stays 0 until the first data event
        /// arrives.
        /// </summary>
        private double _currentVal = 0;

        private double _startVal = 0;

        private double _endVal = 0;

        private SubscriptionToken ControlPanelDataReceivedEventToken;


        [ImportingConstructor]
        public EncoderCalibrationViewModel(IEventAggregator eventAggregator, IApplicationService applicationService,
            SettingProvider<CommonSettings> commonSettings, IControlPanelConnectionService controlPanelService, ISettingService settingService)
        {
            _eventAggregator = eventAggregator;
            _commonSettings = commonSettings.Settings;
            _controlPanelService = controlPanelService;
            _settingService = settingService;


            _buttonText = "Başla";

            EncoderCalibrationCmd = new DelegateCommand(EncoderCalibration);

            // Subscribing here means readings are tracked before the first command press, so the
            // start value is current.
            ControlPanelDataReceivedEventToken = _eventAggregator.GetEvent<ControlPanelDataReceivedEvent>().Subscribe(OnEncoderDataReceived);
        }

        #endregion constructors, destructors, privates, events

        #region properties

        //komutlar
        public ICommand EncoderCalibrationCmd { get; set; }


        //referanslar
        private string _buttonText;
        public string ButtonText
        {
            get { return _buttonText; }
            set { SetProperty(ref _buttonText, value); }
        }

        private INotification _notification;
        public INotification Notification
        {
            get { return _notification; }
            set
            {
                SetProperty(ref _notification, value);
                // An empty property name raises change notification for every property, so all
                // bindings refresh when a new notification is assigned.
                OnPropertyChanged("");
            }
        }

        public Action FinishInteraction { get; set; }

        #endregion properties

        #region methods

        public void EncoderCalibration()
        {
            // The button text doubles as the state; any other text makes a press do nothing.
            if (_buttonText == "Başla")
            {
                _startVal = _currentVal;
                ButtonText = "Tamam";
            }
            else if (_buttonText == "Tamam")
            {
                _endVal = _currentVal;
                ButtonText = "Başla";
                // Example: start 1200 and end 3450 give 2250, and reversed readings give the same
                // result through Math.Abs.
                _commonSettings.EncoderPulseInMeter = Convert.ToInt32(Math.Abs(_endVal - _startVal));
                _settingService.SaveSetting(_commonSettings);

                _eventAggregator.GetEvent<CommonSettingsChangedEvent>().Publish(_commonSettings);

                // The null check lets the command finish when no host has set FinishInteraction.
                if (FinishInteraction != null)
                    FinishInteraction();
            }
        }

        public void OnEncoderDataReceived(SensorData data)
        {
            try
            {
                // If conversion fails, the exception is swallowed and the previous reading is
                // kept.
                _currentVal = Convert.ToInt32(data.Meter);
            }
            catch { }
        }

        #endregion methods
    }
}
