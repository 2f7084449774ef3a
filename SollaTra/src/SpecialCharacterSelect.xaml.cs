using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SollaTra
{
    /// <summary>
    /// Offers the characters that cannot be typed into a find or replace box; the chosen one is
    /// handed back with the row it is for.
    /// </summary>
    public partial class SpecialCharacterSelect : Window
    {
        public event Action<string, string> returnValue;
        private readonly string _parameterId;

        public SpecialCharacterSelect(string parameterId)
        {
            InitializeComponent();
            _parameterId = parameterId;
            ICcharacters.ItemsSource = new Dictionary<string, string>()
            {
                { "Tab", "\t" }, { "Line break", "{{/n}}" }, { "Paragraph", "{{/p}}" }, { "Non-breaking space", "\u00A0" },
                { "En dash", "\u2013" }, { "Em dash", "\u2014" }, { "Ellipsis", "\u2026" }, { "Copyright", "\u00A9" },
                { "Registered", "\u00AE" }, { "Trademark", "\u2122" }, { "Section", "\u00A7" }, { "Paragraph mark", "\u00B6" }
            };
        }

        public void BTcharacterClicked(object sender, RoutedEventArgs e)
        {
            returnValue?.Invoke(_parameterId, (string)((Button)sender).Tag);
        }
    }
}
