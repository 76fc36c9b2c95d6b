/*
 * Backs the settings popup by building the list of settings tabs and keeping the shared OSD and
 * common settings in sync when the user switches tabs or closes the popup. On each tab change it
 * reloads both setting providers and republishes their values as change events. It then clears the
 * predefined-value editor's selection and reloads that editor for the list type bound to the
 * chosen tab. Closing the popup runs the same reload and publish through a callback attached to
 * the notification. The tab indices in the setter follow the order in which Items is filled in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Controls;
using CommonServiceLocator;
using Prism.Events;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using RenriNix.Desktop.Infrastructure.InteractionRequests.InteractionRequest;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.ModelRepository.Model;
using RenriNix.Desktop.ModelRepository.ModelExtension;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services;
using RenriNix.Desktop.Services.Interface;
using RenriNix.Desktop.Views;
using OsdSettings = RenriNix.Desktop.ModelRepository.Settings.OsdSettings;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class SettingsViewModel : BindableBase, IInteractionRequestAware
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ISettingService _settingService;
        private readonly IPreDefinedValueService _preDefinedValueService;

        private int _selectedTabIndex;

        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            // The reload and publish run on every assignment, even when the index is unchanged,
            // because they come before SetProperty and do not depend on its result.
            set
            {
                //values od selectedTabIndex refer to the indices of tabItems in settings.xaml

                var osdSettingsProvider = ServiceLocator.Current.GetInstance<SettingProvider<OsdSettings>>();
                osdSettingsProvider.Refresh();

                var commonSettingProvider = ServiceLocator.Current.GetInstance<SettingProvider<CommonSettings>>();
                commonSettingProvider.Refresh();
                // Common settings are published before OSD settings, so subscribers to both see
                // them in that order.
                _eventAggregator.GetEvent<CommonSettingsChangedEvent>().Publish(commonSettingProvider.Settings);
                _eventAggregator.GetEvent<OsdSettingsChangedEvent>().Publish(osdSettingsProvider.Settings);

                SetProperty(ref _selectedTabIndex, value);

                //if tab is preDefined value change 
                var vm = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEditViewModel>();
                // The selection is cleared before the list is reloaded, so an item picked under
                // one tab is not carried into the next.
                vm.SelectedPreDefinedValue = null;
                
                // Indices 1 to 7 each reload a list type, so for example index 2 ("Kanal Tipi")
                // reloads DuctType. Index 0 and any index above 7 match no list case, so the
                // editor is left without a reload.
                switch (value)
                {
                    case 0:
                        break;
                    case 1:
                        vm.Refresh(PreDefinedValueType.DuctDiameter);
                        break;
                    case 2:
                        vm.Refresh(PreDefinedValueType.DuctType);
                        break;
                    case 3:
                        vm.Refresh(PreDefinedValueType.ImagingReason);
                        break;
                    case 4:
                        vm.Refresh(PreDefinedValueType.ControlType);
                        break;
                    case 5:
                        vm.Refresh(PreDefinedValueType.Weather);
                        break;
                    case 6:
                        vm.Refresh(PreDefinedValueType.SystemObservation);
                        break;
                    case 7:
                        vm.Refresh(PreDefinedValueType.DuctType);
                        break;
                }
            }
        }


        private Object _selectedTab;

        /// <summary>
        /// Stored without change notification, so bindings are not told when it is set from code.
        /// </summary>
        public Object SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                _selectedTab = value;
            }
        }

        private List<TabItem> _items;

        /// <summary>
        /// A read-only list of twelve tabs built once in the constructor, whose order defines the
        /// indices SelectedTabIndex switches on.
        /// </summary>
        public List<TabItem> Items
        {
            get { return _items; }
        }

        [ImportingConstructor]
        public SettingsViewModel(IEventAggregator eventAggregator
                                , IPreDefinedValueService preDefinedValueService, ISettingService settingService
                                , SettingProvider<OsdSettings> osdSettings)
        {
            _eventAggregator = eventAggregator;
            _settingService = settingService;
            _preDefinedValueService = preDefinedValueService;


            _items = new List<TabItem>();
            // Each tab's content view is resolved from the service locator. Six tabs use the
            // predefined-value editor view and differ only by header; the list each one shows is
            // chosen by the SelectedTabIndex setter.
            _items.Add(new TabItem { Header = "Genel Ayarlar", Content = ServiceLocator.Current.GetInstance<GeneralSettings>() });
            _items.Add(new TabItem { Header = "Kanal Çapı", Content = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEdit>() });
            _items.Add(new TabItem { Header = "Kanal Tipi", Content = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEdit>() });
            _items.Add(new TabItem { Header = "Görüntüleme Sebebi", Content = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEdit>() });
            _items.Add(new TabItem { Header = "Kontrol Tipi", Content = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEdit>() });
            _items.Add(new TabItem { Header = "Hava Durumu", Content = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEdit>() });
            _items.Add(new TabItem { Header = "Tanımlı Yorumlar", Content = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEdit>() });
            _items.Add(new TabItem { Header = "Osd", Content = ServiceLocator.Current.GetInstance<Views.OsdSettings>() });
            _items.Add(new TabItem { Header = "Metre Kalibrasyonu", Content = ServiceLocator.Current.GetInstance<EncoderCalibration>() });
            _items.Add(new TabItem { Header = "Eğim Kalibrasyonu", Content = ServiceLocator.Current.GetInstance<SlopeCalibration>() });
            _items.Add(new TabItem { Header = "Motor Hız Ayarı", Content = ServiceLocator.Current.GetInstance<Views.MotorSpeedSetting>() });
            _items.Add(new TabItem { Header = "Bağlantı Ayarı", Content = ServiceLocator.Current.GetInstance<Views.ConnectionSetting>() });
            

            // An empty property name raises change notification for all properties, so bindings
            // re-read Items after it has been filled.
            OnPropertyChanged("");
        }

        #region IInteractionRequestAware Members

        private Action _finishInteraction;
        /// <summary>
        /// Set by the interaction framework; nothing in this class calls it.
        /// </summary>
        public Action FinishInteraction
        {
            get { return _finishInteraction; }
            set { SetProperty(ref _finishInteraction, value); }
        }

        private INotification _notification;
        public INotification Notification
        {
            get { return _notification; }
            set
            {
                _notification = value;

                // The closing callback is installed only when the request has none yet, so
                // assigning the same request again does not replace a callback already set.
                if (_notification is ICustomPopupWindowRequest &&
                    ((ICustomPopupWindowRequest)_notification).OnPopupWindowClosing == null)
                {
                    ((ICustomPopupWindowRequest)_notification).OnPopupWindowClosing =
                        () =>
                        {
                            //sync changed values
                            var osdSettingsProvider = ServiceLocator.Current.GetInstance<SettingProvider<OsdSettings>>();
                            // On close, both providers are reloaded and republished so values
                            // changed in any tab reach subscribers, following the same steps as
                            // the tab-switch path.
                            osdSettingsProvider.Refresh();

                            var commonSettingProvider = ServiceLocator.Current.GetInstance<SettingProvider<CommonSettings>>();
                            commonSettingProvider.Refresh();
                            _eventAggregator.GetEvent<CommonSettingsChangedEvent>().Publish(commonSettingProvider.Settings);
                            _eventAggregator.GetEvent<OsdSettingsChangedEvent>().Publish(osdSettingsProvider.Settings);


                            // Clears the editor selection so no predefined value stays selected
                            // after the popup closes.
                            var vm = ServiceLocator.Current.GetInstance<PreDefinedValueCreateOrEditViewModel>();
                            vm.SelectedPreDefinedValue = null;

                        };
                }
            }
        }

        #endregion

    }
}
