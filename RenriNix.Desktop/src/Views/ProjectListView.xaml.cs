/*
 * Exposes the project list markup as a composable part whose bindings read from an injected view
 * model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Interaction logic for ProjectListView.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProjectListView : UserControl
    {
        public ProjectListView()
        {
            InitializeComponent();
        }

        [Import]
        private ProjectListViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
