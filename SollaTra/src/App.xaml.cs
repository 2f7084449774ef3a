using SollaTra.Common;
using System.Diagnostics;
using System.Windows;
using System.Windows.Threading;

namespace SollaTra
{
    /// <summary>
    /// Starts the program with MainPage, the main window.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            MainWindow = new MainPage();
            MainWindow.Show();
        }

        /// <summary>
        /// An error that no window handled is logged and the program goes on.
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            OFDRerrors.error_handler(e.Exception.Message, e.Exception, new StackTrace(e.Exception, true));
            e.Handled = true;
        }
    }
}
