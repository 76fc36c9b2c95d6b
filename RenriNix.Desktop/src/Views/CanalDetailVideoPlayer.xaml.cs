/*
 * Each resolution creates a new player whose DataContext is the imported
 * CanalDetailVideoPlayerViewModel.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class CanalDetailVideoPlayer : UserControl
    {
        public CanalDetailVideoPlayer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// MEF sets this after the constructor, so bindings see no DataContext until then.
        /// </summary>
        [Import]
        private CanalDetailVideoPlayerViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
