using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class PreDefinedValueCreateOrEdit : UserControl
    {
        public PreDefinedValueCreateOrEdit()
        {
            InitializeComponent();
        }

        [Import]
        private PreDefinedValueCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
