using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Left shared: the tab items it shows are built once by the shared SettingsViewModel and can
    /// sit in one TabControl only, so each raise of the settings popup shows this same instance
    /// again (the popup window lets go of its content when it closes).
    /// </summary>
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
