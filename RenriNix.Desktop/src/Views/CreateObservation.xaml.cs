/*
 * Each resolution creates a new view whose DataContext is the imported CreateObservationViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CreateObservation : UserControl
    {
        public CreateObservation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after the constructor, so bindings see no DataContext until then.
        /// </summary>
        [Import]
        private CreateObservationViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
