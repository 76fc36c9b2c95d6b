/*
 * Exposes the preview markup as a top-level window created through composition.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace RenriNix.Desktop.Views
{
    /// <summary>
    /// Interaction logic for Preview.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class Preview : Window
    {
        [ImportingConstructor]
        public Preview()
        {
            InitializeComponent();
        }
    }
}
