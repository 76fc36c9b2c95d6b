/*
 * Dialog model for changing the motor speed kept in the common settings. Speed starts from the
 * stored value and changes nothing else until SetSpeed runs. SetSpeed copies Speed into the
 * settings object, saves it, announces the change on CommonSettingsChangedEvent and then closes
 * the dialog through FinishInteraction, which the interaction request sets. Assigning Notification
 * raises a change for every property, so the view re-reads its bindings.
 */
using Microsoft.AspNet.SignalR.Client.Http;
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
    public class MotorSpeedSettingViewModel : BindableBase, IInteractionRequestAware
    {

        /// <summary>
        /// The object taken from the SettingProvider; SetSpeed writes into it and then saves and
        /// publishes it as a whole.
        /// </summary>
        private readonly CommonSettings _commonSettings;
        private readonly IEventAggregator _eventAggregator;
        private readonly IControlPanelConnectionService _controlPanelService;
        private readonly ISettingService _settingService;

        public ICommand SetSpeedCmd { get; set; }

        private int _speed;

        public int Speed
        {
            get { return _speed; }
            set
            {
                SetProperty(ref _speed, value);
            }
        }

        private INotification _notification;
        public INotification Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                // An empty name makes bound views refresh all properties, so Speed shows its
                // current value once a notification is assigned.
                SetProperty(ref _notification, value);
                RaisePropertyChanged("");
            }
        }

        public Action FinishInteraction { get; set; }
        [ImportingConstructor]
        public MotorSpeedSettingViewModel(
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
            SetSpeedCmd = new DelegateCommand(SetSpeed);
            Speed = _commonSettings.MotorSpeed;
        }

        public void SetSpeed()
        {

            // Speed's setter only changes this model; this assignment is the step that moves the
            // value into the settings object.
            _commonSettings.MotorSpeed = Speed;

            // A failed save or publish is shown to the user and the dialog stays open; the new
            // speed then stays only in memory.
            try
            {
                _settingService.SaveSetting(_commonSettings);
                // update common/global settings
                _eventAggregator.GetEvent<Desktop.ModelRepository.Events.CommonSettingsChangedEvent>().Publish(_commonSettings);
            }
            catch (Exception e)
            {
                MessageBox.Show("Motor hızı kaydedilemedi: " + e.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
                // Returning here skips FinishInteraction, so the user can correct the problem and
                // try again.
                return;
            }

            // Reached only after a successful save, so the window closes only then.
            FinishInteraction?.Invoke();

        }
        
    }
}
