/*
 * Shows the shared error list next to a panel of settings that bind to the main page's
 * localSettings through the window's DataContext. The constructor keeps a copy of the image-type
 * pattern. When the window closes, a changed image-extensions text makes the main page reset its
 * images on the UI thread. Loading hides the preserve-binary option when Word is not detected, and
 * only then registers the closing handler. The other handlers restore single settings to defaults,
 * pick or open the backup folder, and copy or clear the errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Windows.Input;
using System.Text.RegularExpressions;
using SollaTra.Common;
namespace SollaTra
{
    /// <summary>
    /// Interaction logic for ErrorWindow.xaml
    /// </summary>
    /// 
    public partial class ErrorWindow : Window
    {
        public MainPage _mainWindow;
        /// <summary>
        /// Button on the main page that shows pending errors; it may be null, and it is collapsed
        /// once the errors are cleared.
        /// </summary>
        private Button _messageButton;

        /// <summary>
        /// Copy of ImageTypes taken at construction, compared with the image-extensions text box on
        /// close to detect an edit.
        /// </summary>
        private string _saveImageSettings;

        public ErrorWindow(Button messageButton, MainPage inMainWindow)
        {
            InitializeComponent();
            _messageButton = messageButton;
            _mainWindow = inMainWindow;
            this.DataContext = _mainWindow;
            // The builder copies the current ImageTypes text; 100 is only the initial capacity, so
            // longer patterns are kept whole, and a null ImageTypes gives an empty copy.
            StringBuilder builder = new StringBuilder(_mainWindow.localSettings.ImageTypes, 100);
            _saveImageSettings = builder.ToString();
            // When file-reading errors exist they are merged with the general errors; Union also
            // drops duplicates, so a message present in both lists is shown once.
            if(OFDRerrors.fileReadingErrorList != null)
            {
                listBoxErrors.DataContext = OFDRerrors.errorlist.Union(OFDRerrors.fileReadingErrorList);
            }
            else
            {
                listBoxErrors.DataContext = OFDRerrors.errorlist;
            }
            TBversion.Text = String.Format("{0} Version: {1}", "Global Office Find Replace", Registration._assemblyVersion);

        }

        private void ErrorWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Without Word the preserve-binary option is hidden and the setting is forced off, so
            // it cannot stay enabled.
            if(!Registration._wordInstalled )
            {
                CBpreserveBinary.Visibility = Visibility.Collapsed;
                LBpreserveBinary.Visibility = Visibility.Collapsed;
                _mainWindow.localSettings.PreserveBinaryExtension = false;
            }
            // Register for closing event
            Closing += new CancelEventHandler(ErrorWindow_Closing);


        }

        private void ErrorWindow_Closing(object sender, CancelEventArgs e)
        {
            // A paragraph count below 1 is replaced with 50, so the setting is never left at zero
            // or a negative value after the window closes.
            if (_mainWindow.localSettings.NumberOfParagraphs < 1)
                _mainWindow.localSettings.NumberOfParagraphs = 50;
            // Only an edit to the image-extension text starts the reset; the text is compared with
            // the copy taken in the constructor.
            if(TBimageExtensions.Text != _saveImageSettings)
            {
                try
                {
                    // The task at once posts the reset back to the application dispatcher at
                    // Normal priority, so resetImagesOnly runs on the UI thread after this closing
                    // handler has returned.
                    Task regexTask = Task.Factory.StartNew(() =>
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Normal,
                            new System.Action(() =>
                            {
                                _mainWindow.resetImagesOnly();
                            }));
                    });
                }
                catch { }

            }

        }

        public void BThelpButtonClicked(object sender, RoutedEventArgs e)
        {
            try {
                Util.showhelp("About.htm");
            }
            catch (Exception)
            {
            }
        }

        public void ClearErrors_Click(object sender, RoutedEventArgs e)
        {
            // Clears the shared error lists, hides the main page's error button if one was
            // supplied, then closes the window.
            OFDRerrors.clear_errors();
         if(_messageButton != null)  _messageButton.Visibility = Visibility.Collapsed;
            Close();
        }

        public void CopyErrorsToClipboard_Click(object sender, RoutedEventArgs e)
        {
            // Copies the errorlist entries, one per line, joined with newline characters.
            Clipboard.SetData(System.Windows.DataFormats.Text, String.Join("\n", OFDRerrors.errorlist));
        }

        public void BTsetBackupDirectory_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();

            // The dialog starts at the current backup folder only when it is set and still exists;
            // otherwise it opens at its default location.
            if (!String.IsNullOrEmpty(_mainWindow.localSettings.BackupDirectory) && Directory.Exists(_mainWindow.localSettings.BackupDirectory))
                dialog.SelectedPath = _mainWindow.localSettings.BackupDirectory;

            System.Windows.Forms.DialogResult result = dialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {

                _mainWindow.localSettings.BackupDirectory = dialog.SelectedPath;
                // Picking a folder also turns backups back on.
                _mainWindow.localSettings.DontPerformBackup = false;


            }
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {

        }

        private void DontPerformBAckup_Click(object sender, RoutedEventArgs e)
        {
            
                // When the box is now ticked, the user must confirm. Answering No sets
                // DontPerformBackup back to false, while Yes leaves the setting as it is and shows
                // a reminder.
                if (CBdontperformbackup.IsChecked.GetValueOrDefault())
                {
                    string message = "";
                    message = "Are you absolutely sure you don't want to create a backup of your files when performing overwrite originals?";
                    string caption = "";
                    MessageBoxButton button = MessageBoxButton.YesNo;
                    MessageBoxResult result = MessageBox.Show(message, caption, button);
                    if (result == MessageBoxResult.Yes)
                    {
                        message = string.Format("OK.  Backups are disabled!! Please have a good backup available. ");
                        button = MessageBoxButton.OKCancel;
                        result = MessageBox.Show(message, caption, button);
                        return;
                    }
                    else
                    {
                        _mainWindow.localSettings.DontPerformBackup = false;
                    }
            }
        }

        private void BTgotobackupdirectory_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // UseShellExecute lets the shell open the folder path; any exception shows a
                // message that names the configured folder instead.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(_mainWindow.localSettings.BackupDirectory) { UseShellExecute = true });
            }
            catch (Exception)
            {
                MessageBox.Show(string.Format("I was unable to automatically open {0}. Please make sure the backup folder is correctly set. Please use your file explorer to navigate there.", _mainWindow.localSettings.BackupDirectory));
            }
        }

        private void CustomFileTypesTextChanged(object sender, TextChangedEventArgs e)
        {
            // Every edit is copied straight into the shared Util._customDocsInput, so other code
            // reads the text as typed.
            Util._customDocsInput = TBcustomFileTypes.Text;
        }

        private void BTResetImageRegularExpression_Click(object sender, RoutedEventArgs e)
        {
            // Restores the default image-file pattern in the settings.
            _mainWindow.localSettings.ImageTypes = "(.*?)\\.(jpg|gif|png|bmp|tif|ico|tiff|jpeg|wmf|emf|)$";
        }

        private void TBnumberofparagraphs_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Blocks any typed text that contains a non-digit, so only the characters 0 to 9 get
            // through; for example '5' is accepted while '-' or '.' is rejected.
            Regex regex = new Regex("[^0-9]");
            e.Handled = regex.IsMatch(e.Text);
        }

        private void BTresetEquivList_Click(object sender, RoutedEventArgs e)
        {
            // Restores the default list of characters treated as equivalent.
            _mainWindow.localSettings.EquivList = "'|‛|‘|’|`";
        }

        private void BTReseWordBoundaryChars_click(object sender, RoutedEventArgs e)
        {
            // Restores the default set of word-boundary characters.
            _mainWindow.localSettings.WordBoundaryChar = "+=-() /'<>?^&%$#@!;.:,\u00A0[]";
        }

        private void BTResetProcessEfficiency_click(object sender, RoutedEventArgs e)
        {
            // Restores the default efficiency of 1.5 without saving it.
            _mainWindow.localSettings.ProcessEfficiency = 1.5;  
        }

        private void BTValidateProcessEfficiency_click(object sender, RoutedEventArgs e)
        {
            try
            {
               // Parsing uses the current culture's number format. A valid value is stored and
               // saved to the database at once, while invalid text falls back to 1.5 unsaved; for
               // example '2' stores 2 and saves, and 'abc' stores 1.5.
               if( double.TryParse(TBprocessEfficiency.Text, out double value) )
                {
                    _mainWindow.localSettings.ProcessEfficiency = value;
                    _mainWindow._mydb.saveSettings();
                } else
                {
                    _mainWindow.localSettings.ProcessEfficiency = 1.5;
                }
            }
            catch (Exception) { }
        }
    }
}
