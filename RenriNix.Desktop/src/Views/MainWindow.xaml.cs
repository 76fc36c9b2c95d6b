/*
 * Builds the main view's markup, then composition hands the imported view model to the data
 * context as the source for its bindings.
 */
using RenriNix.Desktop.Infrastructure;
using RenriNix.Desktop.Themes.Controls;
using RenriNix.Desktop.ViewModels;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [Export]
    public partial class MainWindow : UserControl
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        [Import]
        private MainWindowViewModel ViewModel
        {
            // This property can only be written, so afterwards the view model is reachable only
            // through DataContext.
            set { DataContext = value; }
        }

        private void RibbonMenu_Loaded(object sender, RoutedEventArgs e)
        {

        }
    }
}
