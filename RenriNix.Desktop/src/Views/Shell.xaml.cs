using System.ComponentModel.Composition;
using System.Windows;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// The program's window: RootRegion shows Startup, then MainWindow once a project is open.
    /// </summary>
    [Export]
    public partial class Shell : Window
    {
        public Shell()
        {
            InitializeComponent();
        }
    }
}
