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
    public partial class OsdSettings : UserControl
    {
        public OsdSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The view model draws on VideoFrame, OsdItemContainer and DragDropCanvas, so the control
        /// hands itself over once its elements exist and the view model is its DataContext.
        /// </summary>
        [Import]
        private OsdSettingsViewModel ViewModel
        {
            set
            {
                DataContext = value;
                value.OsdSettingsControl = this;
            }
        }
    }
}
