using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class CreateObservation : UserControl
    {
        public CreateObservation()
        {
            InitializeComponent();
        }

        [Import]
        private CreateObservationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
