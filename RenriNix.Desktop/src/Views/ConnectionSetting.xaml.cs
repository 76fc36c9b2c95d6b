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
