/*
 * Keeps a pair of angles for a gauge: each slope value published on SlopeChangedEvent moves the
 * previous target into FromAngle and puts the new value in ToAngle, so a bound view sees both the
 * old and the new reading. Both angles start at zero.
 */
using Prism.Events;
using Prism.Regions;
using RenriNix.Desktop.ModelRepository.Settings;
using RenriNix.Desktop.Services.Interface;
using System;
using System.ComponentModel.Composition;
using CustomModel = RenriNix.Desktop.ModelRepository.Model;
using Prism.Commands;
using Prism.Mvvm;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class GaugeViewModel: BindableBase
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IControlPanelConnectionService _controlPanelService;

        private double _toAngle;

        public double ToAngle
        {
            get { return _toAngle; }
            set { SetProperty(ref _toAngle, value); }
        }

        private double _fromAngle;

        public double FromAngle
        {
            get { return _fromAngle; }
            set { SetProperty(ref _fromAngle, value); }
        }

        [ImportingConstructor]
        public GaugeViewModel(IEventAggregator eventAggregator, IControlPanelConnectionService controlPanelConnectionService)
        {
            _eventAggregator = eventAggregator;
            _controlPanelService = controlPanelConnectionService;
            ToAngle = 0;
            FromAngle = 0;

            _eventAggregator.GetEvent<Desktop.ModelRepository.Events.SlopeChangedEvent>().Subscribe(OnSlopeChanged);
        }

        /// <summary>
        /// Order matters: FromAngle must copy ToAngle before ToAngle is overwritten, or both would
        /// hold the new slope. Example: starting at 0, slopes 5 then 8 give the pairs 0→5 and then
        /// 5→8.
        /// </summary>
        private void OnSlopeChanged(double slope)
        {
            FromAngle = ToAngle;
            ToAngle = slope;
        }
    }
}
