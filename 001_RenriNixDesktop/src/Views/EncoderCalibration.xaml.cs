using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class EncoderCalibration : UserControl
    {
        public EncoderCalibration()
        {
            InitializeComponent();
        }

        [Import]
        private EncoderCalibrationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
