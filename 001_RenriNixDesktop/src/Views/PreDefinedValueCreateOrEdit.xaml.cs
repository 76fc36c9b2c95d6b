using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using RenriNix.Desktop.Infrastructure.InteractionRequests.InteractionRequest;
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
            // The confirmation popup listens only while this instance is shown, so one delete
            // raises one dialog rather than one per tab.
            Loaded += (s, e) => ConfirmationAction.SetBinding(PopupWindowAction.RequestProperty, "ConfirmationRequest");
            Unloaded += (s, e) => BindingOperations.ClearBinding(ConfirmationAction, PopupWindowAction.RequestProperty);
        }

        [Import]
        private PreDefinedValueCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
