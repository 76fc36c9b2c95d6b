using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class ProjectCreateOrEdit : UserControl
    {
        public ProjectCreateOrEdit()
        {
            InitializeComponent();
        }

        [Import]
        private ProjectCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
