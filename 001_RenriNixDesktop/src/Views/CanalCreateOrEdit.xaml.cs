using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class CanalCreateOrEdit : UserControl
    {
        public CanalCreateOrEdit()
        {
            InitializeComponent();
        }

        [Import]
        private CanalCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
