/*
 * Lets the user pick a body font, a heading font and one font size, previews them, and writes the
 * choices into the main page's localSettings. The constructor fills both font lists with the
 * installed families and restores earlier choices from localSettings. List selection and the Apply
 * button update the two family fields and selectedFontSizeDec, and each then calls applyToResult,
 * which restyles the two preview TextBlocks and rebuilds TBmessage through displaySelectedValues.
 * The size is stored as a whole number equal to twice the shown size, so 8.5 is kept as 17;
 * SelectedFontSizeString holds that stored number and its getter halves it for display. The close
 * handler saves the choices, asks the main page to refresh its step 4 visibility and closes the
 * window, but stays open when the size text does not parse.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;

using LorsaNex;

namespace SollaTra
{
    /// <summary>
    /// Interaction for FontAndSize.xaml
    /// </summary>
    /// 
    public partial class FontAndSize : Window,INotifyPropertyChanged

    {
        public errorHandler _errorHandler = null;
        private int selectedFontSize
        {
            get
            {
                return _selectedFondSize;
            }
            set
            {
                _selectedFondSize = value;
            }
        }
        /// <summary>
        /// The size as the user sees and types it, in points (for example "8.5"). Its setter raises
        /// PropertyChanged so anything bound to it through the window's DataContext refreshes.
        /// </summary>
        public string DisplaySelectedFontSizeString 
        { 
            get
            {
                return _DisplaySelectedFontSizeString;
            }
            set
            {
                _DisplaySelectedFontSizeString = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DisplaySelectedFontSizeString"));
            }
        
        }
        /// <summary>
        /// Set with the stored doubled size as text (for example "17"); get returns the shown size
        /// (for example "8.5"). Reading it is not free of effects, because the getter also
        /// overwrites selectedFontSizeDec.
        /// </summary>
        private string SelectedFontSizeString
        {
            get
            {
                // The parse writes straight into selectedFontSizeDec, so every read resets that
                // field to the halved size, or to 0 when the stored text is empty or not a number.
                if (double.TryParse(_SelectedFontSizeString, out selectedFontSizeDec))
                {
                    selectedFontSizeDec = selectedFontSizeDec / 2;
                    string result = string.Format("{0:F1}", selectedFontSizeDec);
                    // Trims a whole-number result: 22 halves to 11.0, formats as "11.0", loses the
                    // trailing zero to give "11." and then the dot to give "11". A value such as
                    // 17 gives "8.5", which has no ".0" and is returned unchanged.
                    if (result.Contains(".0"))return result.TrimEnd('0').TrimEnd('.');

                    return result;
                }
                else
                {
                    return "";
                }

            }
            set
            {
                _SelectedFontSizeString = value;
            }
        }

        private int _selectedFondSize = 0;


        /// <summary>
        /// Shown size in points that drives the preview font size; 0 means no size is chosen, and
        /// applyToResult and displaySelectedValues then skip the size.
        /// </summary>
        private double selectedFontSizeDec = 0;
        /// <summary>
        /// Doubled size as a whole number, the form kept in localSettings.GlobalFontSize.
        /// </summary>
        private int selectedFontSizeInt = 0;


        public string _DisplaySelectedFontSizeString="";
        /// <summary>
        /// Raw doubled size as text, kept by the SelectedFontSizeString setter and parsed by its
        /// getter.
        /// </summary>
        private string _SelectedFontSizeString = "";
        /// <summary>
        /// Chosen body and heading families; null means no choice, which leaves the matching
        /// localSettings name untouched on close.
        /// </summary>
        public System.Drawing.FontFamily _selectedFontFamily = null;
        public System.Drawing.FontFamily _selectedFontFamilyMajor = null;

        public FontAndSize(MainPage inMainWindow)
        {
            InitializeComponent();
            // Setting the window as its own DataContext lets XAML bindings resolve against
            // properties such as DisplaySelectedFontSizeString.
            this.DataContext = this;


            _mainWindow = inMainWindow;
            this.initData();
        }
        public MainPage _mainWindow;

        public event PropertyChangedEventHandler PropertyChanged;

        public  void initData()
        {

            InstalledFontCollection installedFontCollection = new InstalledFontCollection();
           System.Drawing.FontFamily[] families = installedFontCollection.Families;
            // The Families array is taken before the collection is disposed, and that same array
            // feeds both list boxes.
            installedFontCollection.Dispose();

            this.LBfonts.ItemsSource = families;
            this.LBfontsMajor.ItemsSource = families;

            // A stored size of 0 counts as unset, so the size fields stay at their empty defaults.
            if (_mainWindow.localSettings.GlobalFontSize != null && _mainWindow.localSettings.GlobalFontSize!=0)
            {

                // The doubled value goes in as text and comes back halved, so a stored 22 shows as
                // "11". Reading the getter on the next lines also sets selectedFontSizeDec to 11
                // for the preview.
                this.SelectedFontSizeString = _mainWindow.localSettings.GlobalFontSize.ToString();
                this.selectedFontSizeInt = (int)_mainWindow.localSettings.GlobalFontSize;
                this.DisplaySelectedFontSizeString = SelectedFontSizeString;

            }
            if (_mainWindow.localSettings.GlobalFontName != null && _mainWindow.localSettings.GlobalFontName.Length>0)
            {
                int X = 0;
                // Finds the stored body font by exact family name and selects it. When no family
                // matches, nothing is selected and _selectedFontFamily stays null.
                foreach (System.Drawing.FontFamily ff in LBfonts.ItemsSource)
                {
                    if (ff.Name == _mainWindow.localSettings.GlobalFontName)
                    {
                        LBfonts.SelectedIndex = X;
                        LBfonts.SelectedItem = ff;
                        this._selectedFontFamily = ff;
                        break;
                    }
                    X++;
                }
            }
            if (_mainWindow.localSettings.GlobalFontNameHeadingMajor != null && _mainWindow.localSettings.GlobalFontNameHeadingMajor.Length > 0)
            {
                int XX = 0;
                foreach (System.Drawing.FontFamily ff in LBfontsMajor.ItemsSource)
                {
                    if (ff.Name == _mainWindow.localSettings.GlobalFontNameHeadingMajor)
                    {
                        LBfontsMajor.SelectedIndex = XX;
                        LBfontsMajor.SelectedItem = ff;
                        this._selectedFontFamilyMajor = ff;
                        break;
                    }
                    XX++;
                }
            }


            // Builds the preview and message once from whatever was restored above.
            this.TBresult.Text = "";
            this.applyToResult();


        }
        public void MainPageLoaded(object sender, RoutedEventArgs e)
        {
            // The error delegate is only assigned here, so BThelpButtonClicked reports failures
            // through it only after this handler has run.
            _errorHandler = new errorHandler(SollaTra.Common.OFDRerrors.error_handler);


        }
        public void BThelpButtonClicked(object sender, RoutedEventArgs e)
        {
            try {

                SollaTra.Common.Util.showhelp("Global Fonts And Sizes.htm");
            }
            catch (Exception err)
            {
                this._errorHandler(err.Message, err, new StackTrace(true));
            }

        }

        public void ClearALL(object sender, RoutedEventArgs e)
        {


            TBfontSize.Text = "";
            this.selectedFontSizeInt = 0;
            this.selectedFontSizeDec = 0;
            // Setting the stored string to empty makes later reads of SelectedFontSizeString
            // return "" and set selectedFontSizeDec to 0.
            this.SelectedFontSizeString = "";
            this._selectedFontFamily = null;
            this._selectedFontFamilyMajor = null;
            this.LBfonts.UnselectAll();
            this.LBfontsMajor.UnselectAll();

            // The stored choices are reset only in memory here; they are written out when the
            // close handler calls saveSettings.
            this._mainWindow.localSettings.GlobalFontName = "";
            this._mainWindow.localSettings.GlobalFontNameHeadingMajor = "";
            this._mainWindow.localSettings.GlobalFontSize = 0;

            this.DisplaySelectedFontSizeString = "";

            this.applyToResult();


        }
        /// <summary>
        /// Runs its steps in order: store the family names, save them, then parse and save the
        /// size. An unparsable size text shows a message and returns before the window closes.
        /// </summary>
        public async void BTselectfontsizeclose(object sender, RoutedEventArgs e)
        {

            if (_selectedFontFamily != null)
            {
                this._mainWindow.localSettings.GlobalFontName = _selectedFontFamily.Name;
            }

            if (_selectedFontFamilyMajor != null)
            {
                this._mainWindow.localSettings.GlobalFontNameHeadingMajor = _selectedFontFamilyMajor.Name;
            }

            // Saving happens only when at least one family is chosen; the size branch below saves
            // again on its own.
            if (_selectedFontFamily != null || _selectedFontFamilyMajor != null)
            {
                _mainWindow._mydb.saveSettings();
            }
            // An empty size text leaves localSettings.GlobalFontSize as it was.
            if (!string.IsNullOrEmpty(this.DisplaySelectedFontSizeString))
            {
                if (double.TryParse(DisplaySelectedFontSizeString, out this.selectedFontSizeDec))
                {

                    // Converts to the doubled form and truncates, so "8.3" becomes 16.6 and then
                    // 16, which is stored as a shown size of 8.
                    this.selectedFontSizeInt = (int)Math.Truncate(selectedFontSizeDec * 2);
                    this.SelectedFontSizeString = this.selectedFontSizeInt.ToString();
                    _mainWindow.localSettings.GlobalFontSize = this.selectedFontSizeInt;
                    _mainWindow._mydb.saveSettings();
                }
                else
                {
                    this.selectedFontSizeDec = 0;
                    _mainWindow.localSettings.GlobalFontSize = 0;
                    this.TBmessage.Text = "Please enter a valid numerical font size such as :  8.5, 11,24,90, etc..";
                    return;
                }
            }
           // Waits for the main page to update before the window closes.
           await this._mainWindow.setStep4visibility();
            this.Close();
        }
        public void LBfontSelectedMajor(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // A null SelectedItem, as after UnselectAll, clears the heading choice. Any
                // exception, such as a sender that is not a ListBox, is swallowed and leaves the
                // previous choice in place.
                System.Windows.Controls.ListBox listbox = (System.Windows.Controls.ListBox)sender;
                this._selectedFontFamilyMajor = (System.Drawing.FontFamily)listbox.SelectedItem;
                applyToResult();
            }
            catch (Exception)
            {

            }
        }
        public void LBfontSelected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            try
            {
                // Same pattern as the heading handler, applied to the body font.
                System.Windows.Controls.ListBox listbox = (System.Windows.Controls.ListBox)sender;
                this._selectedFontFamily = (System.Drawing.FontFamily)listbox.SelectedItem;
                applyToResult();

            }
            catch (Exception)
            {

            }
        }
        public void BTFontSizeApplyClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Parses the typed size into selectedFontSizeDec. A failed parse sets that field
                // to 0, and the else branch confirms it.
                if (double.TryParse(DisplaySelectedFontSizeString, out this.selectedFontSizeDec))
                {

                    // Rounds the entry down to a half point, as in the close handler: 8.3 becomes
                    // 16 and is later shown as "8".
                    this.selectedFontSizeInt = (int)Math.Truncate(selectedFontSizeDec * 2);
                    this.SelectedFontSizeString = this.selectedFontSizeInt.ToString();
                    applyToResult();
                    // Writes the normalised size back, so a typed "8.30" redisplays as "8.5"? No:
                    // it redisplays as "8", the value the stored 16 halves to.
                    this.DisplaySelectedFontSizeString = this.SelectedFontSizeString;
                }
                else
                {
                    // applyToResult is not called on this path, so the message is not cleared
                    // right away.
                    this.TBmessage.Text = "Please enter a valid numerical font size such as :  8.5, 11,24,90, etc..";

                    this.selectedFontSizeDec = 0;
                    this.selectedFontSizeInt = 0;

                }
                

            }
            catch(Exception)
            {
                this.TBmessage.Text = "Please enter a valid numerical font size such as :  11,24,90, etc..";

            }

        }
        /// <summary>
        /// Clears all three TextBlocks first, so an earlier error message disappears whenever the
        /// preview is rebuilt.
        /// </summary>
        public void applyToResult()
        {
            this.TBmessage.Text = "";
            this.TBresult.Text = "";
            this.TBresultMajor.Text = "";
            if (_selectedFontFamily != null)
            {
                // Builds the preview font from the family name alone; each preview only changes
                // family when that family is chosen.
                this.TBresult.FontFamily = new System.Windows.Media.FontFamily(_selectedFontFamily.Name);
            }
            if (_selectedFontFamilyMajor != null)
            {
                this.TBresultMajor.FontFamily = new System.Windows.Media.FontFamily(_selectedFontFamilyMajor.Name);
            }
            // One size applies to both previews, because body and heading share one selected size.
            if (selectedFontSizeDec != 0)
            {
             
                this.TBresult.FontSize = selectedFontSizeDec;
                this.TBresultMajor.FontSize = selectedFontSizeDec;

            }

            // A preview shows sample text when its family or the shared size is set; with neither
            // set it stays empty.
            if (_selectedFontFamily != null || selectedFontSizeDec != 0)
                this.TBresult.Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Phasellus convallis nunc mi, in varius mi pretium ut. Cras ultricies nunc nibh, eu gravida ipsum finibus et. Nulla facilisi. Nunc varius orci mollis sapien consectetur, sed cursus eros laoreet. Nullam laoreet faucibus sem, id tincidunt augue iaculis vel. Pellentesque vehicula orci nec magna aliquam, eget convallis turpis aliquam. Donec posuere lacus sed libero hendrerit varius. Etiam faucibus arcu vitae lorem placerat tempor. Morbi gravida ultricies ante, in fermentum magna mattis quis. Mauris vehicula mi at tempus viverra. ";

            if (_selectedFontFamilyMajor != null || selectedFontSizeDec != 0)
                this.TBresultMajor.Text = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Phasellus convallis nunc mi, in varius mi pretium ut. Cras ultricies nunc nibh, eu gravida ipsum finibus et. Nulla facilisi. Nunc varius orci mollis sapien consectetur, sed cursus eros laoreet. Nullam laoreet faucibus sem, id tincidunt augue iaculis vel. Pellentesque vehicula orci nec magna aliquam, eget convallis turpis aliquam. Donec posuere lacus sed libero hendrerit varius. Etiam faucibus arcu vitae lorem placerat tempor. Morbi gravida ultricies ante, in fermentum magna mattis quis. Mauris vehicula mi at tempus viverra. ";

            // Runs last because it replaces TBmessage with the summary of the current choices.
            displaySelectedValues();
        }
        public void displaySelectedValues()
        {
            this.TBmessage.Text = "";
            // With only a heading font chosen, the message starts from empty text, so its first
            // sentence is the heading sentence.
            if (_selectedFontFamily != null || _selectedFontFamilyMajor != null)
            {
                if (_selectedFontFamily != null)
                    this.TBmessage.Text = string.Format("Font Selected for Body:{0}.", _selectedFontFamily.Name);
                if (_selectedFontFamilyMajor != null)
                    this.TBmessage.Text = string.Format("{0} Font Selected for Heading:{1}.", this.TBmessage.Text,_selectedFontFamilyMajor.Name);

            }
            else
            {
                this.TBmessage.Text = "No font selected.";
            }
            // Reading SelectedFontSizeString here re-derives selectedFontSizeDec from the stored
            // doubled text, so the size shown in the summary and the size used later both come
            // from that text.
            if (selectedFontSizeDec!=0)
            {
                this.TBmessage.Text = string.Format("{0} Font Size Selected:{1}.", this.TBmessage.Text,SelectedFontSizeString);
            }
            else
            {
                this.TBmessage.Text = string.Format("{0} No font size selected.", this.TBmessage.Text);

            }
        }
        /// <summary>
        /// Clears the size only in the text box and selectedFontSizeDec. The stored size text is
        /// not cleared, so the next read of SelectedFontSizeString sets the old size again.
        /// </summary>
        public void BTfontsizeresetClicked(object sender, RoutedEventArgs e)
        {
            TBfontSize.Text = "";
            this.selectedFontSizeDec = 0;
            this.applyToResult();
        }

    }
}
