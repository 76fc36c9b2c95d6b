/*
 * Each resolution creates a new form whose DataContext is the imported
 * CompanyInfoCreateOrEditViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CompanyInfoCreateOrEdit : UserControl
    {
        public CompanyInfoCreateOrEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after the constructor, so bindings see no DataContext until then.
        /// </summary>
        [Import]
        private CompanyInfoCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
