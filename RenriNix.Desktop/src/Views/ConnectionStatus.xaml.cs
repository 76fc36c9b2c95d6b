/*
 * Code-behind for a connection status view that MEF composes; its only logic is setting the
 * imported ConnectionStatusViewModel as its data context.
 */
using RenriNix.Desktop.ViewModels;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// ConnectionStatus.xaml 的交互逻辑
    /// </summary>
    [Export]
    public partial class ConnectionStatus : UserControl
    {
        [ImportingConstructor]
        public ConnectionStatus()
        {
            InitializeComponent();
        }

        [Import]
        ConnectionStatusViewModel ViewModel { set { DataContext = value; } }
    }
}
