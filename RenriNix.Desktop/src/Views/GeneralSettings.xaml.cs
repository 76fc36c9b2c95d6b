using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// A settings tab; NonShared like the other views placed in the settings tabs.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class GeneralSettings : UserControl
    {
        public GeneralSettings()
        {
            InitializeComponent();
        }

        [Import]
        private GeneralSettingsViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
