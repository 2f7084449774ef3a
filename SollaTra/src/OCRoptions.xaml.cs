/*
 * Edits the main page's OCR settings in a dialog whose bindings point at that page. Opening it
 * makes sure one of the two OCR modes is on, cancel turns both off, and closing by any route asks
 * the main page to refresh its step 4 display.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace SollaTra
{
    /// <summary>
    /// Interaction logic for OCRoptions.xaml
    /// </summary>
    public partial class OCRoptions : Window
    {
        public MainPage _mainWindow;


        public OCRoptions(MainPage inMainWindow)
        {
            InitializeComponent();

            _mainWindow = inMainWindow;
            DataContext = _mainWindow;

            // If neither mode is chosen, replace becomes the default, so the dialog never opens
            // with both off.
            if(!_mainWindow.localSettings.OCRappendImageWithText&&
                !_mainWindow.localSettings.OCRreplaceImageWithText) _mainWindow.localSettings.OCRreplaceImageWithText = true;
            Closing += OCRoptions_Closing;

        }

        /// <summary>
        /// Runs on every close, including cancel and after save. Save therefore triggers
        /// setStep4visibility a second time, and here the call is not awaited.
        /// </summary>
        private void OCRoptions_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            _mainWindow.setStep4visibility();
        }

        public async void BTsaveandcloseClick(object sender, RoutedEventArgs e) {
            await _mainWindow.setStep4visibility();
            Close();
        }

        /// <summary>
        /// Clearing both modes turns OCR off, and Close still raises Closing afterwards.
        /// </summary>
        public void cancelClick(object sender, RoutedEventArgs e) {
            _mainWindow.localSettings.OCRappendImageWithText = false;
            _mainWindow.localSettings.OCRreplaceImageWithText = false;
            Close();
        }

        public void BThelpButtonClicked(object sender, RoutedEventArgs e)
        {
        }


    }
}
