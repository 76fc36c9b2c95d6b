using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class VideoStreamManager : UserControl
    {
        public VideoStreamManager()
        {
            InitializeComponent();
        }

        [Import]
        private VideoStreamManagerViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
