using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class Settings : UserControl
    {
        public Settings()
        {
            InitializeComponent();
        }

        [Import]
        private SettingsViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
