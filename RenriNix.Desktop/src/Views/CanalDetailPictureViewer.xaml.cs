/*
 * Each resolution creates a new viewer whose DataContext is the imported
 * CanalDetailPictureViewerViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CanalDetailPictureViewer : UserControl
    {
        public CanalDetailPictureViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after the constructor, so bindings see no DataContext until then.
        /// </summary>
        [Import]
        private CanalDetailPictureViewerViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
