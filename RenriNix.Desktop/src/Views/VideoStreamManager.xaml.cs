/*
 * MEF builds a new control for each import and makes the imported VideoStreamManagerViewModel its
 * DataContext through a setter-only property.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using RenriNix.Desktop.ViewModels;

namespace RenriNix.Desktop.Views
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class VideoStreamManager : UserControl
    {
        public VideoStreamManager()
        {
            InitializeComponent();
        }

        [Import]
        private VideoStreamManagerViewModel ViewModel
        {
            set { DataContext = value; }
        }
    }
}
