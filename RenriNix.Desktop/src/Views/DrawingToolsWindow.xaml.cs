using System.ComponentModel.Composition;
using System.Windows;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    public partial class DrawingToolsWindow : Window
    {
        /// <summary>
        /// Binds the shared DrawingToolsViewModel, which MainWindowViewModel configures after
        /// creating the window, and hands it this window's canvas.
        /// </summary>
        public DrawingToolsWindow()
        {
            InitializeComponent();
            var vm = CommonServiceLocator.ServiceLocator.Current.GetInstance<DrawingToolsViewModel>();
            DataContext = vm;
            vm.Canvas = canvas;
        }
    }
}
