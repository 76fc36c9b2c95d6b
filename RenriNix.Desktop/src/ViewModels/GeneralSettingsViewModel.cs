/*
 * Edits the common settings: a folder dialog fills in the default project folder, and Save writes
 * the settings through the setting service and then publishes them on CommonSettingsChangedEvent.
 * The same event, when raised anywhere, replaces the object this model edits. The model starts
 * with the object held by the injected SettingProvider.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using Forms = System.Windows.Forms;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class GeneralSettingsViewModel : BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingService _settingService;

        public CommonSettings CommonSettings { get; set; }

        public ICommand SelectProjectFolderCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        [ImportingConstructor]
        public GeneralSettingsViewModel(IEventAggregator eventAggregator, ISettingService settingService, SettingProvider<CommonSettings> commonSettings)
        {
            _eventAggregator = eventAggregator;
            _settingService = settingService;
            CommonSettings = commonSettings.Settings;
            SelectProjectFolderCommand = new DelegateCommand(OnSelectProjectFolder);
            _eventAggregator.GetEvent<CommonSettingsChangedEvent>().Subscribe(OnCommonSettingsChanged);
            SaveCommand = new DelegateCommand(OnSave);
        }

        /// <summary>
        /// The empty property name tells WPF bindings that every property may have changed, so all
        /// bound fields re-read from the new object.
        /// </summary>
        private void OnCommonSettingsChanged(CommonSettings commonSettings)
        {
            CommonSettings = commonSettings;
            RaisePropertyChanged("");
        }

        /// <summary>
        /// Publishing happens only after SaveSetting returns, so subscribers never hear of a failed
        /// save, and the exception text is shown in an error box instead. This model also receives
        /// its own publish and reassigns the same object.
        /// </summary>
        private void OnSave()
        {
            try
            {
                _settingService.SaveSetting(CommonSettings);
                _eventAggregator.GetEvent<CommonSettingsChangedEvent>().Publish(CommonSettings);
            }
            catch (Exception e)
            {
                MessageBox.Show("Ayarlar kaydedilemedi: " + e.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Cancelling the dialog leaves the folder unchanged, but the change notification is raised
        /// either way.
        /// </summary>
        private void OnSelectProjectFolder()
        {
            using Forms.FolderBrowserDialog videoFolderBrowseDialog = new Forms.FolderBrowserDialog();
            Forms.DialogResult result = videoFolderBrowseDialog.ShowDialog();
            if (result == Forms.DialogResult.OK)
            {
                CommonSettings.DefaultProjectFolder = videoFolderBrowseDialog.SelectedPath;
            }
            RaisePropertyChanged("CommonSettings");
        }

    }
}
