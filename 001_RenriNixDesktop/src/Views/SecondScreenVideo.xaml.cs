using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class SecondScreenVideo : UserControl
    {
        public SecondScreenVideo()
        {
            InitializeComponent();
        }
    }
}
