/*
 * MEF builds a new control for each import and makes the imported ProjectCreateOrEditViewModel its
 * DataContext through a setter-only property. A change of city runs the view model's
 * CitySelectionChanged command. If the DataContext is not that view model, the null-conditional
 * call does nothing.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ProjectCreateOrEdit : UserControl
    {
        public ProjectCreateOrEdit()
        {
            InitializeComponent();
        }

        [Import]
        private ProjectCreateOrEditViewModel ViewModel
        {
            set { DataContext = value; }
        }

        /// <summary>
        /// The district list follows the chosen city through the view model's command.
        /// </summary>
        private void City_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as ProjectCreateOrEditViewModel)?.CitySelectionChanged.Execute(null);
        }
    }
}
