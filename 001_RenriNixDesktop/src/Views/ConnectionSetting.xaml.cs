using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class ConnectionSetting : UserControl
    {
        public ConnectionSetting()
        {
            InitializeComponent();
        }

        [Import]
        private ConnectionSettingViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
