using System;
using System.Windows;

namespace SollaTra
{
    /// <summary>
    /// Picks a font size; the chosen text is handed back through returnValue.
    /// </summary>
    public partial class SizePicker : Window
    {
        public event Action<string> returnValue;

        public SizePicker(string currentSize)
        {
            InitializeComponent();
            CBsize.ItemsSource = new[] { "8", "9", "10", "11", "12", "14", "16", "18", "20", "24", "28", "36", "48", "72", "90" };
            CBsize.Text = currentSize;
        }

        public void BTsaveandcloseClick(object sender, RoutedEventArgs e)
        {
            returnValue?.Invoke(CBsize.Text);
            Close();
        }
    }
}
