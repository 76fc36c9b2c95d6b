/*
 * Runs WPF's own startup first, then builds and shows the program.
 */
using System.Windows;

namespace RenriNix.Desktop
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            new Bootstrapper().Run();
        }
    }
}
