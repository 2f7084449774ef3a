/*
 * Dialog for the main page's additional settings. It is bound directly to the main page, so edits
 * land in its localSettings as they are made. File buttons fill the header, footer and VB source
 * paths, and two checkboxes undo their own setting when the registration does not allow it.
 * Closing the window saves the settings through the main page's database object and waits until
 * the save finishes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace SollaTra
{
    /// <summary>
    /// Interaction logic for Options.xaml
    /// </summary>
    public partial class Options : Window
    {
        public MainPage _mainWindow;

        private Button _messageButton;
       
        private string _saveImageSettings;

        /// <summary>
        /// True while ReplaceFooter is off; the live setting is read on each get.
        /// </summary>
        public bool replaceHeaderVisibility {
            get { return !_mainWindow.localSettings.ReplaceFooter;}
        }

        /// <summary>
        /// Guards against saving twice if Closing is raised more than once.
        /// </summary>
        private bool _settingsSaved= false;
        public Options(MainPage inMainWindow)
        {
            InitializeComponent();

            _mainWindow = inMainWindow;
            DataContext = _mainWindow;

        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribed on load rather than in the constructor, so the save handler is attached
            // only once the window has been shown.
            Closing += OptionsWindow_Closing;
        }


        private void OptionsWindow_Closing(object sender, CancelEventArgs e)
        {

            // The save runs on a worker thread, which closing waits for. Failures are passed with
            // their stack trace to the main page's error handler instead of stopping the window
            // from closing.
            Task saving = Task.Factory.StartNew(
                    () => {
                        // The flag is set before saveSettings runs, so a failed save is not
                        // retried on a later close.
                        if (!_settingsSaved) {
                            _settingsSaved= true;
                            try {
                                _mainWindow._mydb.saveSettings();
                            } catch (Exception ex) {
                                _mainWindow._errorHandler.Invoke(ex.Message, ex,
                                    new StackTrace(true));
                            }
                        }
                    }
                ).ContinueWith(ret => {});
                // Blocks the UI thread until the save and its empty continuation are done. The
                // continuation completes even if the save task faults.
                Task.WaitAll(saving);
        }

        /// <summary>
        /// Help page failures are swallowed so the options window stays usable.
        /// </summary>
        public void BThelpButtonClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                Common.Util.showhelp("AdditionalOptions.htm");
            }
            catch (Exception)
            {
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// RemoveHeader is turned off before the dialog opens, so it stays off even if the dialog
        /// is cancelled.
        /// </summary>
        private void BTSelectHeaderSourceFile_click(object sender, RoutedEventArgs e) {
            _mainWindow.localSettings.RemoveHeader = false;

            // Uses the Windows Forms file dialog with a single .docx filter, and only the OK
            // result is acted on.
            var openfiledialog = new System.Windows.Forms.OpenFileDialog();
            openfiledialog.Multiselect = false;
            openfiledialog.Filter = "docx files (*.docx)" + "|" + "*.docx";

            var result = openfiledialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
                {
                _mainWindow.localSettings.ReplaceHeaderSourceFile = openfiledialog.FileName;
                // The header file also fills an empty footer source. Picking a.docx with no footer
                // set makes both paths a.docx, while an existing footer path is left alone.
                if(string.IsNullOrEmpty(_mainWindow.localSettings.ReplaceFooterSourceFile))
                    _mainWindow.localSettings.ReplaceFooterSourceFile = openfiledialog.FileName;
            }
        }
        /// <summary>
        /// Mirrors the header handler: RemoveFooter is cleared first, and the chosen file also
        /// fills an empty header source.
        /// </summary>
        private void BTSelectFooterSourceFile_click(object sender, RoutedEventArgs e) {
            _mainWindow.localSettings.RemoveFooter = false;

            var openfiledialog = new System.Windows.Forms.OpenFileDialog();
            openfiledialog.Multiselect = false;
            openfiledialog.Filter = "docx files (*.docx)" + "|" + "*.docx";

            var result = openfiledialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                _mainWindow.localSettings.ReplaceFooterSourceFile = openfiledialog.FileName;
                if(string.IsNullOrEmpty(_mainWindow.localSettings.ReplaceHeaderSourceFile))
                    _mainWindow.localSettings.ReplaceHeaderSourceFile = openfiledialog.FileName;
            }
        }

        /// <summary>
        /// Only a file picked with OK changes ReplaceVBsourceFile; cancelling keeps the previous
        /// path.
        /// </summary>
        private void BTSelectVBsource_click(object sender, RoutedEventArgs e) {
            var openfiledialog = new System.Windows.Forms.OpenFileDialog();
            openfiledialog.Multiselect = false;
            openfiledialog.Filter = "xlsm files (*.xlsm)" + "|" + "*.xlsm";

            var result = openfiledialog.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                _mainWindow.localSettings.ReplaceVBsourceFile = openfiledialog.FileName;
            }
        }

        /// <summary>
        /// Registration ids below 1 and the one product code checked next both reset ReplaceVB to
        /// false. Both also show a warning placed using this window's Top and Left.
        /// </summary>
        private void VBreplaceCheckBoxClicked(object sender, RoutedEventArgs e) {
            if (Common.Registration._PGregistrationid < 1) { //is this a trial version?
                _mainWindow.localSettings.ReplaceVB = false;
                Common.Registration.showNotSupportedWarning("Replacing VB code in trial version of GOFR is not supported", true,
                    this.Top, this.Left);
            } else if (Common.Registration._PGexisProduct == "GOFRL") {
                _mainWindow.localSettings.ReplaceVB = false;
                Common.Registration.showNotSupportedWarning("Replacing VB code in lite version of GOFR is not supported", true,
                    this.Top, this.Left);
            }
        }

        /// <summary>
        /// Uses the same registration checks as the VB box, but a refused change clears both
        /// ReplaceHeader and ReplaceFooter together.
        /// </summary>
        private void CBheaderFooterCheckBoxClicked(object sender, RoutedEventArgs e) {
            if (Common.Registration._PGregistrationid < 1) { //is this a trial version?
                _mainWindow.localSettings.ReplaceHeader = false;
                _mainWindow.localSettings.ReplaceFooter = false;
                Common.Registration.showNotSupportedWarning("Replacing Headers and Footers in Word " +
                    " in trial version of GOFR is not supported", true,
                    this.Top, this.Left);

            } else if (Common.Registration._PGexisProduct == "GOFRL") {
                _mainWindow.localSettings.ReplaceHeader = false;
                _mainWindow.localSettings.ReplaceFooter = false;
                Common.Registration.showNotSupportedWarning("Replacing Headers and Footers in Word " +
                    " in lite version of GOFR is not supported", true,
                    this.Top, this.Left);
            }
        }
    }

}
