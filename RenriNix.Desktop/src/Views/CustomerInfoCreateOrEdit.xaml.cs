/*
 * Each resolution creates a new form whose DataContext is the imported
 * CustomerInfoCreateOrEditViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustomerInfoCreateOrEdit : UserControl
    {
        public CustomerInfoCreateOrEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after the constructor, so bindings see no DataContext until then.
        /// </summary>
        [Import]
        private CustomerInfoCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
