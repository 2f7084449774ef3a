/*
 * Lets the user edit the PDF watermark settings held in the main page's localSettings. The window
 * binds to the main page and opens separate font and size picker windows. Their returnValue
 * callbacks write the chosen values straight back into localSettings. Closing keeps the edits,
 * while cancelling turns PDF conversion off and clears the watermark text. Only one picker of each
 * kind is tracked: opening a picker again closes the earlier one first.
 */
using Common = SollaTra.Common;

namespace SollaTra
{
    public partial class PDFWatermark : System.Windows.Window
    {
        public MainPage _mainWindow;
        /// <summary>
        /// Kept so that a later click can close the earlier picker before opening a new one.
        /// </summary>
        private FontPicker _fontPicker = null;
        private SizePicker _fontSizePicker = null;

        public PDFWatermark(MainPage mainWindow)
        {
            InitializeComponent();
            _mainWindow = mainWindow;
            // Get the current local settings in the watermark window
            this.DataContext = _mainWindow;
        }

        private void window_loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // A null or empty font falls back to Calibri, so the font picker never starts without
            // a value.
            if (string.IsNullOrEmpty(_mainWindow.localSettings.PDFWatermarkFont))
                _mainWindow.localSettings.PDFWatermarkFont = "Calibri";
        }

        /// <summary>
        /// Occurs when the window about to close.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BTsaveandcloseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // When the registration id is below 1, help message 2 is shown at this window's Top
            // and Left position before the window closes.
            if (Common.Registration._PGregistrationid < 1)
                Common.Util.showHelpMessage(2, Top, Left); // PDF warning only for trial version
            this.Close();
        }

        #region Help button
        private void BThelpButtonClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                Common.Util.showhelp("PDF Conversion.htm");
            }
            catch (System.Exception ex)
            {
                // StackTrace(true) captures file and line details where available, and passes them
                // to the main page's error handler.
                _mainWindow._errorHandler.Invoke(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }
        #endregion

        #region Font button events
        /// <summary>
        /// Font button event for all
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            await System.Threading.Tasks.Task.Delay(1); // Let the page events fire
            try
            {
                if (_fontPicker != null) // the window has been opened and hidden, close it now.
                {
                    _fontPicker.Close();
                    _fontPicker = null;
                }

                // The picker starts from the current font, and its selection comes back through
                // fontPicker_returnValueForAll.
                _fontPicker = new FontPicker(_mainWindow.localSettings.PDFWatermarkFont);
                _fontPicker.returnValue += new System.Action<string>(fontPicker_returnValueForAll);
                _fontPicker.Show(); // show the window
            }
            catch (System.Exception ex)
            {
                _mainWindow._errorHandler.Invoke(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }

        void fontPicker_returnValueForAll(string obj)
        {
            // A null or empty return keeps the current font unchanged.
            if (!System.String.IsNullOrEmpty(obj))
            {
                _mainWindow.localSettings.PDFWatermarkFont = obj;
            }
        }
        #endregion

        private void BTcancelButtonClicked(object sender, System.Windows.RoutedEventArgs e)
        {
            // Cancelling does not restore earlier values. It switches PDF conversion off and
            // clears the watermark text. setStep4visibility is called afterwards so that it sees
            // ConvertToPdf as false.
            _mainWindow.localSettings.ConvertToPdf = false;
            _mainWindow.localSettings.PDFWatermark = "";
            _mainWindow.setStep4visibility();
            Close();
        }

        #region Size Buttons
        private async void BTupdateAllSizes(object sender, System.Windows.RoutedEventArgs e)
        {
            await System.Threading.Tasks.Task.Delay(1); // Let the page events fire
            try
            {
                if (_fontSizePicker != null) // the window has been opened and hidden, close it now.
                {
                    _fontSizePicker.Close();
                    _fontSizePicker = null;
                }
                // The picker takes the current size as text, so the short is converted with
                // ToString.
                _fontSizePicker = new SizePicker(this._mainWindow.localSettings._PDFWatermarkFontSize.ToString());
                _fontSizePicker.returnValue += new System.Action<System.String>(sizePicker_returnValueForAll);
                _fontSizePicker.Show(); // show the window
            }
            catch (System.Exception ex)
            {
                _mainWindow._errorHandler.Invoke(ex.Message, ex, new System.Diagnostics.StackTrace(true));
            }
        }

        void sizePicker_returnValueForAll(System.String obj)
        {
            short size = 90;
            // TryParse leaves size at 0 when it fails, so the reset to 90 is needed. For example,
            // "abc" or "40000" (outside the short range) give 90, while "48" stores 48.
            if (!System.Int16.TryParse(obj, out size)) size = 90;
            _mainWindow.localSettings._PDFWatermarkFontSize = size;
        }
        #endregion
    }
}
