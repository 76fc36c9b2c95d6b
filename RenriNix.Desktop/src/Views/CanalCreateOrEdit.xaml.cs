/*
 * A view for MainWindowRightRegion, registered with Order 2, whose DataContext is the
 * CanalCreateOrEditViewModel that MEF imports.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [ViewExport(RegionName = "MainWindowRightRegion", Order = 2)]
    public partial class CanalCreateOrEdit : UserControl
    {
        public CanalCreateOrEdit()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after the constructor, so bindings see no DataContext until then.
        /// </summary>
        [Import]
        private CanalCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
