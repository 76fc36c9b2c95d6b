/*
 * Mirrors the control panel connection state for the view. The constructor subscribes to
 * ControlPanelConnectionChangedEvent, and each published bool is stored in ConnectionPanelStatus,
 * whose change notification updates any bindings.
 */
using Prism.Events;
using Prism.Mvvm;
using RenriNix.Desktop.ModelRepository.Events;
using RenriNix.Desktop.Services.Interface;
using System.ComponentModel.Composition;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class ConnectionStatusViewModel : BindableBase
    {
        #region Field

        private readonly IEventAggregator _eventAggregator;
        private readonly IControlPanelConnectionService _controlPanelService;

        #endregion Field


        #region Property

        private bool _connectionPanelStatus;
        public bool ConnectionPanelStatus
        {
            get
            {
                return _connectionPanelStatus;
            }
            set
            {
                SetProperty(ref _connectionPanelStatus, value);
            }
        }

        #endregion Property



        #region Constructor

        [ImportingConstructor]
        public ConnectionStatusViewModel(IEventAggregator eventAggregator, IControlPanelConnectionService controlPanelConnectionService)
        {
            _eventAggregator = eventAggregator;
            _controlPanelService = controlPanelConnectionService;

            // Prism's default subscription is used, so the handler runs on the publisher's thread.
            _eventAggregator.GetEvent<ControlPanelConnectionChangedEvent>().Subscribe(OnControlPanelConnectionChanged);
        }

        /// <summary>
        /// SetProperty notifies only when the value changes; the extra OnPropertyChanged also
        /// notifies when the same status is published again.
        /// </summary>
        private void OnControlPanelConnectionChanged(bool status)
        {
            ConnectionPanelStatus = status;
            OnPropertyChanged("ConnectionPanelStatus");
        }

        #endregion Constructor
    }
}
