/*
 * Lets the user pick an installed system font from a list, previews it with sample text, and
 * passes the chosen family name to subscribers of returnValue when the select button is clicked.
 * The constructor fills the list box from the installed font collection and preselects the family
 * whose name matches the given target font. Each selection change stores the family in
 * _selectedFontFamily and calls applyToResult, which sets the preview font and then calls
 * displaySelectedValues to write the status message.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using SollaTra.Common;



namespace SollaTra
{
    /// <summary>
    /// Interaction logic for FontPicker.xaml
    /// </summary>
    public partial class FontPicker : Window
    {
        public event Action<string> returnValue;
        public string _targetFont;
        /// <summary>
        /// Holds the family shown in the preview; it stays null until a name match is found in the
        /// constructor or an item is selected.
        /// </summary>
        public System.Drawing.FontFamily _selectedFontFamily = null;

        public FontPicker(string targetFont)
        {
            this.InitializeComponent();
            _targetFont = targetFont;

            System.Drawing.FontFamily[] families;
            System.Drawing.Text.InstalledFontCollection installedFontCollection = new System.Drawing.Text.InstalledFontCollection();
            // The family array is taken before the collection is disposed and then becomes the
            // list's item source.
            families = installedFontCollection.Families;
            installedFontCollection.Dispose();
            this.LBfonts.ItemsSource = families;

            // Matching is an exact, case-sensitive name comparison; with an empty target or no
            // match nothing is preselected and _selectedFontFamily stays null.
            if (!String.IsNullOrEmpty(_targetFont))
            {
                int index = 0;
                foreach (var font in this.LBfonts.ItemsSource as System.Drawing.FontFamily[])
                {
                    if (font.Name == _targetFont)
                    {
                        this.LBfonts.SelectedIndex = index;
                        this.LBfonts.SelectedItem = font;
                        this._selectedFontFamily = font;
                        break;
                    }

                    // index follows positions in the same array that feeds the list, so
                    // SelectedIndex and SelectedItem refer to the same family.
                    index++;
                }
            }
        }

        public void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is chosen; then no name is sent, but the window
            // still closes.
            if (this.LBfonts.SelectedIndex > -1)
            {
                System.Drawing.FontFamily selectedFamily = (System.Drawing.FontFamily)this.LBfonts.SelectedItem;
                // The null-conditional call skips raising the event when there are no subscribers.
                returnValue?.Invoke(selectedFamily.Name);
            }
            this.Close();
        }
        public void BThelpButtonClicked(object sender, RoutedEventArgs e) => Util.showhelp("FontPicker.htm");

        public void LBfontSelected(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ListBox lst = ((ListBox)sender);
                // When the selection is cleared, SelectedItem is null, so the cast yields null and
                // applyToResult empties the preview and reports that no font is selected.
                _selectedFontFamily = (System.Drawing.FontFamily)lst.SelectedItem;
                applyToResult();
            }
            catch (Exception ex) { }
        }

        public void applyToResult()
        {
            // Message, preview text and select button are reset first, so with no family the
            // preview stays empty and the button hidden.
            this.TBmessage.Text = "";
            this.BTselectAndClose.Visibility = Visibility.Hidden;
            this.TBresult.Text = "";
            if (_selectedFontFamily != null)
            {
                // The WPF FontFamily is built from the System.Drawing family's name, so the
                // preview renders in the chosen font.
                this.TBresult.FontFamily = new FontFamily(_selectedFontFamily.Name);
                BTselectAndClose.Visibility = Visibility.Visible;
            }
            if (_selectedFontFamily != null) this.TBresult.Text =
                "Lorem ipsum dolor sit amet, consectetur adipiscing elit. Phasellus convallis nunc mi, in varius mi pretium ut. Cras ultricies nunc nibh, eu gravida ipsum finibus et. Nulla facilisi. Nunc varius orci mollis sapien consectetur, sed cursus eros laoreet. Nullam laoreet faucibus sem, id tincidunt augue iaculis vel. Pellentesque vehicula orci nec magna aliquam, eget convallis turpis aliquam. Donec posuere lacus sed libero hendrerit varius. Etiam faucibus arcu vitae lorem placerat tempor. Morbi gravida ultricies ante, in fermentum magna mattis quis. Mauris vehicula mi at tempus viverra. ";

            displaySelectedValues();
        }

        public void displaySelectedValues()
        {
            this.TBmessage.Text = "";
            if (_selectedFontFamily != null)
            {
                if (this._selectedFontFamily != null) this.TBmessage.Text = String.Format("Font Selected for Body:{0}.", this._selectedFontFamily.Name);
            }
            else
            {
                this.TBmessage.Text = "No font selected.";
            }
        }

        public void BTcancelButtonClicked(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void BTaddCustomFont_Click(object sender, RoutedEventArgs e)
        {

        }
    }
}
