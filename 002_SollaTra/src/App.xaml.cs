using System.Windows;

namespace SollaTra
{
    /// <summary>
    /// Starts the program with MainPage, the main window.
    /// </summary>
    public partial class App : Application
    {
    }
}
