using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Six settings tabs each hold an instance, all sharing one view model, so it is NonShared.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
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
