using System.ComponentModel.Composition;
using System.Windows.Controls;
using System.Windows.Media;
using RenriNix.Desktop.VideoSource.Views;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// The live video again, for the second screen: the shared player drawn through a VisualBrush.
    /// </summary>
    [Export]
    public partial class SecondScreenVideo : UserControl
    {
        public SecondScreenVideo()
        {
            InitializeComponent();
        }

        [Import]
        private VideoSourcePlayer Player
        {
            set { VideoSurface.Fill = new VisualBrush(value) { Stretch = Stretch.Uniform }; }
        }
    }
}
