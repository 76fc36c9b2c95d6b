/*
 * Exposes the startup markup as a composable part, and MEF assigns the imported view model as its
 * data context after construction.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Interaction logic for Startup.xaml
    /// </summary>
    [Export]
    public partial class Startup : UserControl
    {
        public Startup()
        {
            InitializeComponent();
        }

        [Import]
        private StartupViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
