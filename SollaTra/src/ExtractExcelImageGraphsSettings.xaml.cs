/*
 * Lets the user choose the folder where Excel graphs are saved as images, editing the main page's
 * localSettings directly. On load it restores the last used folder when none is set, then binds
 * the window to the main page. Picking a folder records it as both the current and the last used
 * folder, and fills the output folder if that is empty. Saving copies whichever of the output and
 * image folders is set into the other. Cancel, and a save that is not refused, call
 * setStep4visibility on the main page after changing the folders.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using SollaTra.Common;
namespace SollaTra
{
    /// <summary>
    /// Interaction logic for ExtractExcelImageGraphsSettings.xaml
    /// </summary>
    public partial class ExtractExcelImageGraphsSettings : Window
    {
        public MainPage _mainWindow;

        public ExtractExcelImageGraphsSettings(MainPage inMainWindow)
        {
            InitializeComponent();
            _mainWindow = inMainWindow;
        }

        public async void window_loaded(object sender, RoutedEventArgs e)
        {
           // The await returns control to the dispatcher, so the rest of the method runs after the
           // Loaded handler has returned.
           await Task.Delay(1);
            // An empty image folder is filled from the last one used, but only when that one is
            // set.
            if (String.IsNullOrEmpty(_mainWindow.localSettings.ExcelGraphsImageDirectory) && !String.IsNullOrEmpty(_mainWindow.localSettings.lastExcelGraphsImageDirectory))
                _mainWindow.localSettings.ExcelGraphsImageDirectory = _mainWindow.localSettings.lastExcelGraphsImageDirectory;

            // DataContext is set after the fallback, so bindings first read the restored folder.
            this.DataContext = _mainWindow;
        }

        public void BTcancelButtonClicked(object sender, RoutedEventArgs e)
        {
            // Cancel clears the image folder, including one picked in this window, then lets the
            // main page refresh step 4.
            _mainWindow.localSettings.ExcelGraphsImageDirectory = "";
            _mainWindow.setStep4visibility();

            Close();
        }


        public void BTselectOutputDirectory(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            if (!String.IsNullOrEmpty(_mainWindow.localSettings.ExcelGraphsImageDirectory) && Directory.Exists(_mainWindow.localSettings.ExcelGraphsImageDirectory))
                dialog.SelectedPath = _mainWindow.localSettings.ExcelGraphsImageDirectory;

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {

                _mainWindow.localSettings.ExcelGraphsImageDirectory = dialog.SelectedPath;
                // The folder is also kept as the last one used, which window_loaded reads the next
                // time the folder is empty.
                _mainWindow.localSettings.lastExcelGraphsImageDirectory = dialog.SelectedPath;
                // An empty output folder takes the same path.
                if (String.IsNullOrEmpty(_mainWindow.localSettings.OutputFolder))
                    _mainWindow.localSettings.OutputFolder = dialog.SelectedPath;    
                TBmessage.Text = "Folder selected";

            }
            else
            {
                TBmessage.Text = "Operation cancelled." ;
            }
            _mainWindow.setStep4visibility();
        }

        public void BThelpButtonClicked(object sender, RoutedEventArgs e)
        {
            try {
                Util.showhelp("Extract Excel Graphs as Images.htm");
                
            } 
            catch (Exception ex) { _mainWindow._errorHandler(ex.Message, ex, new System.Diagnostics.StackTrace(true)); }


        }

        public void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            // Each of the two folders fills the other when only one is set; for example, with
            // output X and no image folder, both end as X.
            if (String.IsNullOrEmpty(_mainWindow.localSettings.OutputFolder) && !String.IsNullOrEmpty(_mainWindow.localSettings.ExcelGraphsImageDirectory))
                _mainWindow.localSettings.OutputFolder = _mainWindow.localSettings.ExcelGraphsImageDirectory;
            if (String.IsNullOrEmpty(_mainWindow.localSettings.ExcelGraphsImageDirectory) && !String.IsNullOrEmpty(_mainWindow.localSettings.OutputFolder))
                _mainWindow.localSettings.ExcelGraphsImageDirectory = _mainWindow.localSettings.OutputFolder;


            // Still empty here means neither folder was set; answering No returns and keeps the
            // window open.
            if (String.IsNullOrEmpty(_mainWindow.localSettings.ExcelGraphsImageDirectory))
            {
                MessageBoxResult result = MessageBox.Show("You have not selected a directory where you want to save your Excel Graph images.  Are you sure you want to exit?",
                    "Are you sure you want to exit?", System.Windows.MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    
                    Close();
                }
                else
                    return;
            }
            _mainWindow.setStep4visibility();
            Close();
        }
    }
}
