using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Shown both as a settings tab and as a popup from the main window, so NonShared.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class SlopeCalibration : UserControl
    {
        public SlopeCalibration()
        {
            InitializeComponent();
        }

        [Import]
        private SlopeCalibrationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
