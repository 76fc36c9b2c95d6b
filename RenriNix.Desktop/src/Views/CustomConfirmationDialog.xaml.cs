/*
 * Each resolution creates a new dialog whose DataContext is the imported
 * CustomConfirmationDialogViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CustomConfirmationDialog : UserControl
    {
        public CustomConfirmationDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after the constructor, so bindings see no DataContext until then.
        /// </summary>
        [Import]
        private CustomConfirmationDialogViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
