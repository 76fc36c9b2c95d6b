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
            // The view model is shared by every drawing window: a closed one stops answering its
            // observation request, so the next window alone shows the observation form.
            Closed += (s, e) => createObservation.Request = null;
        }
    }
}
