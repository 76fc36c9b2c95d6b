/*
 * Exposes the gauge markup as a composable part whose bindings read from an injected view model.
 */
using RenriNix.Desktop.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Interaction logic for Gauge.xaml
    /// </summary>
    [Export]
    public partial class Gauge : UserControl
    {
        [ImportingConstructor]
        public Gauge()
        {
            InitializeComponent();
        }

        [Import]
        private GaugeViewModel ViewModel
        {
            // MEF sets this import after the constructor has run, so the bindings resolve only
            // once composition completes.
            set { DataContext = value; }
        }
    }
}
