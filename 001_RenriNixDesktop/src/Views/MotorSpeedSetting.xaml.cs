using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class MotorSpeedSetting : UserControl
    {
        public MotorSpeedSetting()
        {
            InitializeComponent();
        }

        [Import]
        private MotorSpeedSettingViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
