using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class OsdSettings : UserControl
    {
        public OsdSettings()
        {
            InitializeComponent();
        }

        [Import]
        private OsdSettingsViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
