using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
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
