/*
 * Edits the serial connection settings (port name and baud rate), kept as strings for binding and
 * copied from the provider's settings object at construction. On save, the strings are written
 * back into that object, persisted through the setting service, and then announced with
 * ConnectionSettingsChangedEvent. This view model also subscribes to that event, so the instance
 * that saved reloads its fields from the published object and refreshes every binding at once.
 */
using Prism.Commands;
using Prism.Events;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;
using System.IO.Ports;
using Prism.Mvvm;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel.Composition;
using System.Collections.Generic;
using RenriNix.Desktop.Services;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class ConnectionSettingViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingService _settingService;

        public ConnectionSettings ConnectionSettings
        {
            get; set;
        }
        /// <summary>
        /// The list is rebuilt on each read by querying the system's port names, with a fixed text
        /// entry inserted at index 0. For example, with COM3 and COM5 present the list is [that
        /// entry, COM3, COM5].
        /// </summary>
        public List<string> ComPorts
        {
            get
            {
                List<string> ports = new List<string>();
                ports.AddRange(SerialPort.GetPortNames());
                ports.Insert(0, "Seçiniz...");
                return ports;
            }
        }
        /// <summary>
        /// ComPort and BaudRate raise no change notification of their own. The view only sees new
        /// values through the all-properties refresh in OnConnectionSettingsChanged.
        /// </summary>
        public string ComPort
        {
            get;
            set;
        }
        public string BaudRate
        {
            get;
            set;
        }

        public ICommand SelectProjectFolderCommand
        {
            get;
            set;
        }
        public ICommand SaveCommand
        {
            get;
            set;
        }

        [ImportingConstructor]
        public ConnectionSettingViewModel(IEventAggregator eventAggregator, ISettingService settingService, SettingProvider<ConnectionSettings> connectionSettings)
        {
            _eventAggregator = eventAggregator;
            _settingService = settingService;
            
            ConnectionSettings = connectionSettings.Settings;
            ComPort = ConnectionSettings.Port;
            BaudRate = ConnectionSettings.BaudRate.ToString();
            // Both fields are overwritten when the stored port is null or empty, so any stored
            // baud rate is ignored in that case. For example, Port "" with BaudRate 115200 becomes
            // COM1 at 9600.
            if (string.IsNullOrEmpty(ComPort))
            {
                ComPort = "COM1";
                BaudRate = "9600";
            }

            _eventAggregator.GetEvent<ConnectionSettingsChangedEvent>().Subscribe(OnConnectionSettingsChanged);

            SaveCommand = new DelegateCommand(OnSave);
        }

        private void OnConnectionSettingsChanged(ConnectionSettings connectionSettings)
        {
            ConnectionSettings = connectionSettings;
            ComPort = ConnectionSettings.Port;
            BaudRate = ConnectionSettings.BaudRate.ToString();
            // An empty property name tells bindings that every property changed, which makes them
            // re-read ComPort and BaudRate.
            OnPropertyChanged(string.Empty);
        }

        private void OnSave()
        {
            try
            {
                ConnectionSettings.Port = ComPort;
                // Text that is not numeric or does not fit in an int throws here and falls back to
                // 9600, so "abc" is saved as 9600. A null string does not throw: Convert.ToInt32
                // returns 0 for it.
                try
                {
                    ConnectionSettings.BaudRate = System.Convert.ToInt32(BaudRate);
                }
                catch (System.Exception)
                {
                    ConnectionSettings.BaudRate = 9600;   
                }
                // Saving comes before publishing. If SaveSetting throws, no event is published and
                // the message box is shown, but Port and BaudRate have already been written into
                // the in-memory settings object.
                _settingService.SaveSetting(ConnectionSettings);
                _eventAggregator.GetEvent<ConnectionSettingsChangedEvent>().Publish(ConnectionSettings);
            }
            catch (System.Exception e)
            {
                MessageBox.Show("Bağlantı ayarları kaydedilemedi: " + e.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
