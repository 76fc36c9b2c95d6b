/*
 * Backs the startup view; it holds no state and takes no dependencies.
 */
using System.ComponentModel.Composition;
using Prism.Mvvm;

namespace RenriNix.Desktop.ViewModels
{
    [Export]
    public class StartupViewModel : BindableBase
    {
        [ImportingConstructor]
        public StartupViewModel()
        {

        }
    }
}
