using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class OperatorInfoCreateOrEdit : UserControl
    {
        public OperatorInfoCreateOrEdit()
        {
            InitializeComponent();
        }

        [Import]
        private OperatorInfoCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
