/*
 * MEF builds a new control for each import and makes the imported
 * OperatorInfoCreateOrEditViewModel its DataContext through a setter-only property.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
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
