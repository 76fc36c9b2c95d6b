/*
 * Defines the video player view, which is created new for each request and tagged with a region
 * name and order for placement, with its injected view model as data context.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Interaction logic for VideoPlayer.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ViewExport(RegionName = "MainWindowRightRegion", Order = 1)]
    public partial class VideoPlayer : UserControl
    {
        [ImportingConstructor]
        public VideoPlayer()
        {
            InitializeComponent();
        }

        [Import]
        private VideoPlayerViewModel ViewModel
        {
            // This is set after the constructor runs, so the bindings have no source while
            // InitializeComponent executes.
            set { DataContext = value; }
        }

    }
}
